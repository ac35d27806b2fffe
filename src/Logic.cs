/*
 * Keeps a map from each Person to its NodeContainer, pushes the display year to every mapped node,
 * and wires click and touch handlers onto nodes as they are created. NodeClickHandler must be set
 * before CreateNode runs, because CreateNode subscribes whatever delegate is stored at that
 * moment. Touch handling shares one stopwatch and one last-tap position across all nodes: a double
 * tap captures the touch, and the following release inside the node makes its person current.
 * Clear unsubscribes the handlers and empties the map.
 */
namespace Telvozo.MyFamilyTree
{
    using Microsoft.WindowsAPICodePack.Sensors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal class Logic
    {
        private readonly Dictionary<Person, NodeContainer> _personLookup;
        private readonly Stopwatch _doubleTapStopwatch;
        private double _displayYear;
        private Point _lastTapLocation;
        private RoutedEventHandler _nodeClickHandler;

        public RoutedEventHandler NodeClickHandler
        {
            set { _nodeClickHandler = value; }
        }

        public Dictionary<Person, NodeContainer> PersonLookup
        {
            get { return _personLookup; }
        }

        public double DisplayYear
        {
            get { return _displayYear; }
            set
            {
                // Assigning the same year again skips the loop over every node.
                if (_displayYear != value)
                {
                    _displayYear = value;

                    foreach (NodeContainer node in _personLookup.Values)
                    {
                        node.Node.DisplayYear = _displayYear;
                    }
                }
            }
        }

        public Logic()
        {
            // The initial capacity only avoids rehashing while a large tree is filled; it is not a
            // limit.
            _personLookup = new Dictionary<Person, NodeContainer>(18000);

            _doubleTapStopwatch = new Stopwatch();
        }

        protected void CreateNode(Person person, NodeType type, bool clickEvent, Node node, double scale)
        {
            node.Person = person;

            node.NodeType = type;

            node.Scale = scale;

            // Nodes whose person is not in the shared people collection get no click or touch
            // handlers.
            if (clickEvent && Data.Instance.People.Contains(person))
            {
                node.Click += _nodeClickHandler;

                node.PreviewTouchDown += OnPreviewTouchDown;

                node.TouchUp += Node_TouchUp;
            }
        }

        private bool IsDoubleTap(object sender, TouchEventArgs e)
        {
            var element = sender as FrameworkElement;

            if (element == null)
            {
                return false;
            }

            // The position is relative to the touched element, while the stored last position is
            // relative to whichever element got the previous tap.
            Point currentTapLocation = e.GetTouchPoint(element).Position;

            // For example, (10,10) then (30,40) gives sqrt(400 + 900), about 36.06, which is under
            // 40 and counts as the same spot.
            double distance = Math.Sqrt(Math.Pow(currentTapLocation.X - _lastTapLocation.X, 2) + 
                                        Math.Pow(currentTapLocation.Y - _lastTapLocation.Y, 2));

            bool isIntersecting = distance < 40;

            _lastTapLocation = currentTapLocation;

            TimeSpan elapsed = _doubleTapStopwatch.Elapsed;

            // Restarting on every tap means each tap is timed against the one before it.
            _doubleTapStopwatch.Restart();

            // A zero Elapsed means the stopwatch had never started, so the first tap is never a
            // double tap; the gap must fall strictly between 50 and 700 milliseconds.
            if (elapsed != TimeSpan.Zero && elapsed < TimeSpan.FromSeconds(0.7) && elapsed > TimeSpan.FromSeconds(0.05) && isIntersecting)
            {
                return true;
            }

            return false;
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (IsDoubleTap(sender, e))
            {
                var element = sender as FrameworkElement;

                if (element != null)
                {
                    // Capturing makes the later TouchUp arrive at this element even if the finger
                    // has moved off it.
                    element.CaptureTouch(e.TouchDevice);

                    e.Handled = true;
                }
            }
        }

        private void Node_TouchUp(object sender, TouchEventArgs e)
        {
            var element = sender as FrameworkElement;

            if (element != null)
            {
                var touchPoint = e.GetTouchPoint(element);

                // The bounds start at the origin because the touch point is measured in the
                // element's own coordinates.
                var bounds = new Rect(new Point(0, 0), element.RenderSize);

                if (bounds.Contains(touchPoint.Position))
                {
                    Node node = sender as Node;

                    if (node != null)
                    {
                        Data.Instance.People.Current = node.Person;
                    }
                }

                // Capture is released whether or not the release happened inside the node.
                element.ReleaseTouchCapture(e.TouchDevice);

                e.Handled = true;
            }
        }

        #region Public Methods
        public virtual void Clear()
        {
            foreach (NodeContainer node in _personLookup.Values)
            {
                node.Node.TouchUp -= Node_TouchUp;

                node.Node.Click -= _nodeClickHandler;

                node.Node.PreviewTouchDown -= OnPreviewTouchDown;
            }

            _personLookup.Clear();

            // The field is set directly, so the nodes are not updated; they have already been
            // removed from the map.
            _displayYear = DateTime.Now.Year;
        }

        public Rect GetNodeBounds(Person person)
        {
            // Rect.Empty is returned for a null person or one with no node.
            var rect = Rect.Empty;

            if (person != null)
            {
                if (PersonLookup.ContainsKey(person))
                {
                    NodeContainer node = PersonLookup[person];

                    // ActualWidth and ActualHeight are zero until the node has been laid out.
                    rect = new Rect(node.TopLeft.X, node.TopLeft.Y, node.Node.ActualWidth, node.Node.ActualHeight);
                }
            }

            return rect;
        }
        #endregion
    }
}

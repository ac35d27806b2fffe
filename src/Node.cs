using System;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A clickable person box on a chart. Its points are in the coordinates of the group that holds
    /// it; NodeContainer adds the group and row offsets.
    /// </summary>
    public class Node : Button
    {
        /// <summary>
        /// True when the person was not yet born in the displayed year; templates fade such nodes.
        /// </summary>
        public static readonly DependencyProperty IsFilteredProperty =
            DependencyProperty.Register("IsFiltered", typeof(bool), typeof(Node), new FrameworkPropertyMetadata(false));

        private Person _person;
        private NodeType _nodeType;
        private double _displayYear;

        public Node()
        {
            Scale = 1;
            _displayYear = DateTime.Now.Year;
            // Groups may arrange a node in a taller slot than it needs; it keeps its own height.
            VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// The node's top left corner within its group, set when the group arranges it.
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// The scale applied to the node's template.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// The person shown; it is also the node's data context, so templates bind to it.
        /// </summary>
        public Person Person
        {
            get { return _person; }
            set
            {
                _person = value;
                DataContext = value;
                UpdateFilteredState();
            }
        }

        /// <summary>
        /// The node's role; setting it picks the matching template.
        /// </summary>
        public NodeType NodeType
        {
            get { return _nodeType; }
            set
            {
                _nodeType = value;
                UpdateTemplate();
            }
        }

        /// <summary>
        /// The year the chart is displayed for.
        /// </summary>
        public double DisplayYear
        {
            get { return _displayYear; }
            set
            {
                _displayYear = value;
                UpdateFilteredState();
            }
        }

        public bool IsFiltered
        {
            get { return (bool)GetValue(IsFilteredProperty); }
        }

        public Point TopLeft
        {
            get { return Location; }
        }

        public Point TopRight
        {
            get { return new Point(Location.X + DesiredSize.Width, Location.Y); }
        }

        public virtual Point TopCenter
        {
            get { return new Point(Location.X + DesiredSize.Width / 2, Location.Y); }
        }

        public Point BottomCenter
        {
            get { return new Point(Location.X + DesiredSize.Width / 2, Location.Y + DesiredSize.Height); }
        }

        public Point Center
        {
            get { return new Point(Location.X + DesiredSize.Width / 2, Location.Y + DesiredSize.Height / 2); }
        }

        public Point LeftCenter
        {
            get { return new Point(Location.X, Location.Y + DesiredSize.Height / 2); }
        }

        public Point RightCenter
        {
            get { return new Point(Location.X + DesiredSize.Width, Location.Y + DesiredSize.Height / 2); }
        }

        /// <summary>
        /// Picks the template for the node's type from the theme resources.
        /// </summary>
        protected virtual void UpdateTemplate()
        {
            Template = (ControlTemplate)TryFindResource("template.node." + NodeType.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// A person counts as not yet born when the birth year (negative for BC) is after the
        /// displayed year.
        /// </summary>
        private void UpdateFilteredState()
        {
            bool filtered = false;

            if (_person != null)
            {
                DateTime? birth = _person.Birth.FactDate.StartDate;
                if (birth.HasValue)
                {
                    filtered = birth.Value.Year * (_person.Birth.FactDate.IsStartBC ? -1 : 1) > _displayYear;
                }
            }

            SetValue(IsFilteredProperty, filtered);
        }
    }
}

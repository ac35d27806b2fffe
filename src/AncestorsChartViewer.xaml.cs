/*
 * Hosts the ancestors chart in a ScrollViewer over an oversized Grid, with zoom from a slider or
 * Ctrl+wheel, a year slider feeding Chart.DisplayYear, mouse-drag panning and touch manipulation.
 * OnInitialized wires the chart, slider, scroll and size events to the handlers below. Size and
 * layout changes resize the Grid through UpdateScrollSize and then arm _autoCenterTimer. When the
 * timer fires, AutoScrollToCenter jumps the scroll offset and animates the Grid back from its old
 * on-screen position. ChartPopulated records _previousTopLeftOffset, which AutoScrollToSelected
 * then uses to keep the view steady across a repopulation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    public partial class AncestorsChartViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Zoom is kept as a slider position through a two-part scale. Slider values below 5 map
        /// linearly to zoom 0 to 1 (slider 2.5 gives 0.5), and values from 5 up add one zoom unit
        /// per slider unit (slider 6 gives 2).
        /// </summary>
        public double Zoom
        {
            get { return GetZoom(ZoomSlider.Value);}
            set 
            {
                // The bounds are the slider's Minimum and Maximum mapped through GetZoom. The
                // negated comparisons also reject NaN, and out-of-range values are dropped rather
                // than clamped.
                if (!(value >= GetZoom(ZoomSlider.Minimum)) || !(value <= GetZoom(ZoomSlider.Maximum)))
                    return;

                Chart.Scale = value;
                // Moving the slider raises ZoomSlider_ValueChanged, which passes the value back
                // into this setter. GetSlider inverts GetZoom for positive zooms, so the round
                // trip lands on the same zoom.
                ZoomSlider.Value = GetSlider(value);
                UpdateScrollSize();
            }
        }
        public bool FullScreenChecked
        {
            get { return FullScreen.IsChecked; }
        }
        public AncestorsChartViewer()
        {
            InitializeComponent();

            // Zoom 1.0 puts the slider at 5, the boundary between its two linear segments.
            Zoom = 1.0;

            UpdateTimeSlider();
            // The slider starts at its Maximum, the current year set by UpdateTimeSlider.
            TimeSlider.Value = TimeSlider.Maximum;

            RedrawChart();
        }
        protected override void OnInitialized(EventArgs e)
        {
            _autoCenterTimer = new DispatcherTimer();
            // After a resize or an auto-scroll, the control waits 450 ms before re-centering, and
            // the centering animation itself lasts 400 ms.
            _autoCenterTimer.Interval = TimeSpan.FromMilliseconds(AutoCenterAnimationPauseDuration);
            _autoCenterTimer.Tick += OnAutoCenterPauseTimer;
            _autoCenterTimer.IsEnabled = false;

            Chart.Loaded += Chart_Loaded;
            Chart.SizeChanged += Chart_SizeChanged;
            Chart.ChartUpdated += Chart_ChartUpdated;
            Chart.ChartPopulated += Chart_ChartPopulated;
            ZoomSlider.ValueChanged += ZoomSlider_ValueChanged;
            ZoomSlider.MouseDoubleClick += ZoomSlider_MouseDoubleClick;
            TimeSlider.ValueChanged += TimeSlider_ValueChanged;
            TimeSlider.MouseDoubleClick += TimeSlider_MouseDoubleClick;
            SizeChanged += Viewer_SizeChanged;
            ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            ScrollViewer.ManipulationStarting += Chart_ManipulationStarting;
            ScrollViewer.ManipulationDelta += Chart_ManipulationDelta;
            ScrollViewer.ManipulationInertiaStarting += Chart_ManipulationInertiaStarting;

            base.OnInitialized(e);
        }
        void Chart_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Using the ScrollViewer as the container makes the manipulation deltas relative to it
            // rather than to the element being transformed.
            e.ManipulationContainer = ScrollViewer;
        }
        private static void Chart_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            FrameworkElement element = e.Source as FrameworkElement;
            if (element == null)
                return;

            ManipulationDelta delta = (ManipulationDelta)e.DeltaManipulation;
            // The source element's RenderTransform must already be a MatrixTransform, because the
            // cast here is unchecked.
            Matrix transform = ((MatrixTransform)element.RenderTransform).Matrix;
            
            // Scaling is applied around the element's center, mapped through its current matrix,
            // so pinching zooms about where the element now appears.
            Point point = new Point(element.ActualWidth / 2.0, element.ActualHeight / 2.0);
            point = transform.Transform(point);
            transform.ScaleAt(delta.Scale.X, delta.Scale.Y, point.X, point.Y);
            transform.Translate(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);

            // A new MatrixTransform is assigned because Matrix is a value type, so changing the
            // copy alone would not affect the element.
            element.RenderTransform = new MatrixTransform(transform);

            e.Handled = true;
        }
        private static void Chart_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            InertiaTranslationBehavior inertiaBehaviorXY = new InertiaTranslationBehavior();
            inertiaBehaviorXY.InitialVelocity = e.InitialVelocities.LinearVelocity;
            // WPF measures deceleration per millisecond squared, so 960.0 / 1000 / 1000 equals 960
            // device-independent units per second squared.
            inertiaBehaviorXY.DesiredDeceleration = 960.0 / 1000 / 1000;
            e.TranslationBehavior = inertiaBehaviorXY;

            InertiaExpansionBehavior inertiaBehaviorZ = new InertiaExpansionBehavior();
            inertiaBehaviorZ.InitialVelocity = e.InitialVelocities.ExpansionVelocity;
            inertiaBehaviorZ.DesiredDeceleration = 9.600000000000001;
            e.ExpansionBehavior = inertiaBehaviorZ;

            InertiaRotationBehavior inertiaBehaviorRot = new InertiaRotationBehavior();
            inertiaBehaviorRot.InitialVelocity = e.InitialVelocities.AngularVelocity;
            // This is 720 degrees per second squared, expressed in milliseconds squared.
            inertiaBehaviorRot.DesiredDeceleration = 720.0 / 1000 / 1000;
            e.RotationBehavior = inertiaBehaviorRot;

            e.Handled = true;
        }
        void Chart_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateScrollSize();
            // _previousTopLeftOffset is only set in Chart_ChartPopulated, so a load before any
            // population uses its default of (0,0).
            AutoScrollToSelected();
        }
        void Chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollSize();

            // Re-centering is armed only while the ancestors chart is the visible view, though the
            // scroll area is resized in every case.
            if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart)
                return;
            if (ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.AncestorsChart)
                return;

            _autoCenterTimer.IsEnabled = true;
        }
        private void Viewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollSize();

            if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart)
                return;
            if (ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.AncestorsChart)
                return;

            _autoCenterTimer.IsEnabled = true;
        }
        void Chart_ChartUpdated(object sender, EventArgs e)
        {
            UpdateTimeSlider();
            // Any chart update resets the year slider to the present.
            TimeSlider.Value = TimeSlider.Maximum;
        }
        void Chart_ChartPopulated(object sender, EventArgs e)
        {
            Point topLeftOffset = GetTopLeftScrollOffset();

            // The stored offset is the distance between the current scroll position and the
            // top-left origin computed from the old layout. It is taken before UpdateLayout
            // changes the chart's size.
            if (!double.IsInfinity(topLeftOffset.X) && !double.IsInfinity(topLeftOffset.Y))
                _previousTopLeftOffset = new Point(Grid.ActualWidth - ScrollViewer.HorizontalOffset - topLeftOffset.X,
                                                   Grid.ActualHeight - ScrollViewer.VerticalOffset - topLeftOffset.Y);

            // A synchronous layout pass makes Chart.ActualWidth and ActualHeight reflect the newly
            // populated content before the scroll target is computed.
            UpdateLayout();
            AutoScrollToSelected();
            TimeSlider.Value = TimeSlider.Maximum;
        }
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Zoom = GetZoom(e.NewValue);
        }
        private void ZoomSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the zoom slider sets GetSlider(2.0) = 6, which is zoom 2.
            ZoomSlider.Value = GetSlider(2.0);
        }
        bool redraw;
        /// <summary>
        /// Toggling several options while the menu is open sets this flag each time, but it
        /// triggers only one RefreshChart, when the menu closes.
        /// </summary>
        private void OptionsMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (redraw)
            {
                redraw = false;
                RefreshChart();
            }
        }
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            redraw = true;
        }
        private void MenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            redraw = true;
        }
        private void TimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Chart.DisplayYear = e.NewValue;
        }
        private void TimeSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TimeSlider.Value = TimeSlider.Maximum;
        }
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // This keeps the viewport's center fixed when the extent changes, for example after a
            // zoom. Requiring the change to differ from the extent skips a jump from zero extent,
            // which would divide by zero.
            if (e.ExtentWidthChange != 0 && e.ExtentWidthChange != e.ExtentWidth)
            {
                // For example, an extent going from 1000 to 1200 gives ratio 0.2. With offset 100
                // and viewport 400, the center 300 moves to 360, so the new offset is 160.
                double ratio = e.ExtentWidthChange / (e.ExtentWidth - e.ExtentWidthChange);
                double center = e.HorizontalOffset + e.ViewportWidth / 2;
                ScrollToHorizontalOffset(e.HorizontalOffset + center * ratio);
            }
            if (e.ExtentHeightChange != 0 && e.ExtentHeightChange != e.ExtentHeight)
            {
                double ratio = e.ExtentHeightChange / (e.ExtentHeight - e.ExtentHeightChange);
                double center = e.VerticalOffset + (e.ViewportHeight) / 2;
                ScrollToVerticalOffset(e.VerticalOffset + center * ratio);
            }
        }

        private void FamilyChart_Click(object sender, RoutedEventArgs e)
        {
            ChartViewManager.Instance.CurrentView = ChartViewManager.ChartView.FamilyChart;
        }

        private void AncestorsChart_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Print(object sender, RoutedEventArgs e)
        {
            Print();
        }

        internal void Print()
        {
            ChartPrintManager.PrintChart(this, null);
        }

        #region Helper Methods
        static private double GetZoom(double d)
        {
            // Examples: GetZoom(2.5) = 0.5, GetZoom(5) = 1, GetZoom(7) = 3.
            return d < 5.0 ? d / 5.0 : d - 4.0;
        }
        static private double GetSlider(double d)
        {
            // This is the inverse of GetZoom. A zoom of 0 or below falls into the additive branch.
            return d > 0.0 && d < 1.0 ? 5.0 * d : d + 4.0;
        }
        /// <summary>
        /// The result is measured back from the Grid's far edge: the viewer size plus the scaled
        /// chart, minus half of PanMargin. It returns (0,0) while the chart has no size, or if the
        /// sum is infinite.
        /// </summary>
        private Point GetTopLeftScrollOffset()
        {
            Point point = new Point();

            if (Chart.ActualWidth == 0 || Chart.ActualHeight == 0)
                return point;

            Size size = new Size(Chart.ActualWidth * Zoom, Chart.ActualHeight * Zoom);

            // Subtracted from Grid.Width, this leaves ActualWidth - PanMargin / 2 as the
            // horizontal scroll offset, before any centering adjustment.
            point.X = ActualWidth + size.Width - PanMargin / 2.0;
            point.Y = ActualHeight + size.Height - PanMargin / 2.0;

            if (Double.IsInfinity(point.X) || Double.IsInfinity(point.Y))
                return new Point(0,0);

            return point;
        }
        private void UpdateScrollSize()
        {
            // This is skipped until the viewer has a size, so the Grid keeps its previous or unset
            // dimensions.
            if (ActualWidth == 0 || ActualHeight == 0)
                return;

            Size size = new Size(Chart.ActualWidth * Zoom, Chart.ActualHeight * Zoom);
            
            // The Grid adds almost a full viewport (minus half of PanMargin) on each side of the
            // scaled chart. A viewer 800 wide and a chart 400 wide at zoom 2 gives 1600 + 800 - 50
            // = 2350.
            Grid.Width = Math.Max(0, ActualWidth * 2 + size.Width - PanMargin);
            Grid.Height = Math.Max(0, ActualHeight * 2 + size.Height - PanMargin);
        }
        // Scrolls the viewer to center the primary node.
        private void AutoScrollToSelected()
        {
            // Taken before the size check, but only used after it.
            Point tlso = GetTopLeftScrollOffset();

            if (Chart.ActualWidth == 0 || Chart.ActualHeight == 0)
                return;

            Rect selectedNodeBounds = Chart.SelectedNodeBounds;

            // With a selected node, the view keeps the previous scroll displacement, then shifts
            // by the scaled vector between the selected node's center and the primary node's
            // center.
            if (!selectedNodeBounds.IsEmpty)
            {
                tlso.X += _previousTopLeftOffset.X;
                tlso.Y += _previousTopLeftOffset.Y;

                Rect primaryNodeBounds = Chart.PrimaryNodeBounds;
                Point p = new Point(primaryNodeBounds.Left + primaryNodeBounds.Width / 2 - (selectedNodeBounds.Left + selectedNodeBounds.Width / 2),
                                    primaryNodeBounds.Top + primaryNodeBounds.Height / 2 - (selectedNodeBounds.Top + selectedNodeBounds.Height / 2));

                tlso.X -= p.X * Zoom;
                tlso.Y -= p.Y * Zoom;
            }
            else
            {
                // Without a selection, this centers the scaled chart. With viewer width 800 and
                // chart width 400 at zoom 1, Grid.Width is 1950 and tlso.X is 1175 + 200, so the
                // scroll offset becomes 575.
                tlso.X += ( ActualWidth  - Chart.ActualWidth * Zoom ) / 2;
                tlso.Y += ( ActualHeight - Chart.ActualHeight* Zoom ) / 2;
            }
            
            ScrollToVerticalOffset  (Grid.Height - tlso.Y);
            ScrollToHorizontalOffset(Grid.Width  - tlso.X);

            // Arming the timer makes AutoScrollToCenter follow 450 ms later.
            _autoCenterTimer.IsEnabled = true;
        }  
        // Called when the _autoCenterTimer interval elaspes, indicating the pause before AutoScrollToCenter can begin.
        void OnAutoCenterPauseTimer(object sender, EventArgs e)
        {
            // Stop the timer.
            _autoCenterTimer.IsEnabled = false;
            // Automatically scroll to the center of the tree.
            AutoScrollToCenter();
        }
        // Scrolls the viewer to center the tree and its ancestors in the middle of the window.
        void AutoScrollToCenter()
        {
            Point topLeftScrollOffset = GetTopLeftScrollOffset();

            // Start from the offset that centers the whole scaled chart in the viewer.
            topLeftScrollOffset.X += (ActualWidth - Chart.ActualWidth * Zoom) / 2;
            topLeftScrollOffset.Y += (ActualHeight - Chart.ActualHeight * Zoom) / 2;

            Rect selectedNodeBounds = Chart.SelectedNodeBounds;
            if (!selectedNodeBounds.IsEmpty)
            {
                Point chartCenter = new Point(Chart.ActualWidth * Zoom * 0.5, Chart.ActualHeight * Zoom * 0.5);
                Rect primaryNodeBounds = Chart.PrimaryNodeBounds;
                Point centerOffset = new Point((primaryNodeBounds.Left + primaryNodeBounds.Width * 0.5) * Zoom,
                                               (primaryNodeBounds.Top + primaryNodeBounds.Height * 0.5) * Zoom);
                Vector difference = chartCenter - centerOffset;

                // On an axis where the scaled chart fits in the viewer, the chart stays centered.
                // Otherwise the view moves by the primary node's distance from the chart center,
                // which centers that node.
                if (Chart.ActualWidth * Zoom > ActualWidth)
                    topLeftScrollOffset.X += difference.X;
                if (Chart.ActualHeight * Zoom > ActualHeight)
                    topLeftScrollOffset.Y += difference.Y;
            }

            Point currentOffset = new Point(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset);
            // If Grid.Width or Height is still unset (NaN by default), these offsets become NaN.
            // The ScrollTo helpers then ignore them, and the checks below skip the animation.
            Point desiredOffset = new Point(Grid.Width - topLeftScrollOffset.X, Grid.Height - topLeftScrollOffset.Y);

            ScrollToVerticalOffset(desiredOffset.Y);
            ScrollToHorizontalOffset(desiredOffset.X);

            // The scroll jumps at once, so content shifts by -(desired - current). Translating the
            // Grid by +(desired - current) and animating that to zero makes the content appear to
            // glide from its old position.
            Point startLocation = new Point(desiredOffset.X - currentOffset.X, desiredOffset.Y - currentOffset.Y);

            if (double.IsInfinity(startLocation.X) || double.IsInfinity(startLocation.Y))
                return;
            if (double.IsNaN(startLocation.X) || double.IsNaN(startLocation.Y))
                return;

            AnimateChart(startLocation);
        }
        // animates the chart from the specified location to (0,0)
        void AnimateChart(Point endLocation)
        {
            DoubleAnimation xAnimation = new DoubleAnimation(endLocation.X, 0, TimeSpan.FromMilliseconds(AutoCenterAnimationDuration));
            // Acceleration and deceleration of 0.5 each make the motion speed up for the first
            // half and slow down for the second half.
            xAnimation.AccelerationRatio = 0.5;
            xAnimation.DecelerationRatio = 0.5;
            DoubleAnimation yAnimation = new DoubleAnimation(endLocation.Y, 0, TimeSpan.FromMilliseconds(AutoCenterAnimationDuration));
            yAnimation.AccelerationRatio = 0.5;
            yAnimation.DecelerationRatio = 0.5;
            TranslateTransform transform = new TranslateTransform();
            transform.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            transform.BeginAnimation(TranslateTransform.YProperty, yAnimation);

            // Each call assigns a fresh transform, which replaces any animation still running on
            // the Grid.
            Grid.RenderTransform = transform;
        }
        private void UpdateTimeSlider()
        {
            TimeSlider.Maximum = DateTime.Now.Year;
            // The range always spans at least ten years, and it starts one year before the chart's
            // earliest year.
            TimeSlider.Minimum = Math.Min(DateTime.Now.Year - 10, Chart.MinimumYear - 1);
            // For example, a 151-year range gives a LargeChange of 15, and a 10-year range gives
            // 1, which is raised to 2.
            TimeSlider.LargeChange = Math.Max(2, (int)((TimeSlider.Maximum - TimeSlider.Minimum) / 10.0));
        }
        #endregion
        #region Event Handlers
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // zooming
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                // Marking the event handled stops the ScrollViewer from also scrolling. The step
                // is LargeChange in zoom units, and a step that would pass a limit is ignored by
                // the Zoom setter.
                e.Handled = true;
                Zoom = Zoom + (e.Delta > 0 ? ZoomSlider.LargeChange : -ZoomSlider.LargeChange);
            }
            // time scrolling
            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                e.Handled = true;
                TimeSlider.Value += e.Delta > 0 ? TimeSlider.SmallChange : -TimeSlider.SmallChange;
            }

            base.OnPreviewMouseWheel(e);
        }
        private Point _scrollStartPoint;
        private Point _scrollStartOffset;
        private Point _previousTopLeftOffset;
        private DispatcherTimer _autoCenterTimer;
        private const double PanMargin = 50.0;
        private const double AutoCenterAnimationPauseDuration = 450.0;
        private const double AutoCenterAnimationDuration = 400.0;
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Panning starts only on the margin around the chart, so clicks on the chart itself
            // reach it.
            if (ScrollViewer.IsMouseOver && !Chart.IsMouseOver)
            {
                _scrollStartPoint = e.GetPosition(this);
                _scrollStartOffset.X = ScrollViewer.HorizontalOffset;
                _scrollStartOffset.Y = ScrollViewer.VerticalOffset;

                Cursor = (ScrollViewer.ExtentWidth > ScrollViewer.ViewportWidth || ScrollViewer.ExtentHeight > ScrollViewer.ViewportHeight)
                    ? Cursors.ScrollAll : Cursors.Arrow;
                // Capturing the mouse keeps move and up events coming here while the pointer is
                // outside the control.
                CaptureMouse();
            }

            base.OnPreviewMouseDown(e);
        }
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                Point point = e.GetPosition(this);

                Point delta;

                // Both branches reduce to start - point on each axis, so content follows the
                // pointer. Dragging 30 units right lowers the horizontal offset by 30.
                delta = new Point(point.X > _scrollStartPoint.X ? -(point.X - _scrollStartPoint.X) : (_scrollStartPoint.X - point.X),
                    point.Y > _scrollStartPoint.Y ? -(point.Y - _scrollStartPoint.Y) : (_scrollStartPoint.Y - point.Y));

                ScrollToHorizontalOffset(_scrollStartOffset.X + delta.X);
                ScrollToVerticalOffset(_scrollStartOffset.Y + delta.Y);
            }

            base.OnPreviewMouseMove(e);
        }
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                Cursor = Cursors.Arrow;
                ReleaseMouseCapture();
            }

            base.OnPreviewMouseUp(e);
        }
        #endregion

        private void ToggleFullScreen(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("FullScreenChecked");

            // The window style is only changed while the main window is maximized.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                Application.Current.MainWindow.WindowStyle = (Settings.Default.Chart_FullScreenMode ? WindowStyle.None : WindowStyle.SingleBorderWindow);
        }
        private void RedrawChart()
        {
            Chart.InvalidateVisual();
            // Unlike RefreshChart, this also calls Chart.OnChartUpdated before rebuilding.
            Chart.OnChartUpdated();
            Chart.UpdateChart();
        }

        public void RefreshChart()
        {
            Chart.InvalidateVisual();
            Chart.UpdateChart();
        }
        private void ScrollToVerticalOffset(double y)
        {
            // Infinite or NaN offsets come from the centering math before any sizes are known.
            // They are dropped here rather than passed to the ScrollViewer.
            if (Double.IsInfinity(y))
                return;

            if (double.IsNaN(y))
                return;

            ScrollViewer.ScrollToVerticalOffset(y);
        }
        private void ScrollToHorizontalOffset(double x)
        {
            if (Double.IsInfinity(x))
                return;
            
            if (double.IsNaN(x))
                return;

            ScrollViewer.ScrollToHorizontalOffset(x);
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

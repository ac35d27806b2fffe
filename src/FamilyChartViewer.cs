using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telvozo.MyFamilyTree;
using Telvozo.MyFamilyTree.Properties;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree {
	/// <summary>
	/// Interaction logic for FamilyChartViewer.xaml
	/// </summary>
	public partial class FamilyChartViewer : UserControl, INotifyPropertyChanged {

		/// <summary>
		/// Pixels taken off the doubled viewport when sizing the grid. Half of it, 25, is the strip
		/// of chart left in view at a scroll extreme.
		/// </summary>
		const double PanMargin = 50;
		/// <summary>
		/// Milliseconds to wait after a resize or selection scroll before recentring.
		/// </summary>
		const double AutoCenterAnimationPauseDuration = 450;
		/// <summary>
		/// Milliseconds for the recentring slide.
		/// </summary>
		const double AutoCenterAnimationDuration = 400;

		Point _scrollStartPoint;
		Point _scrollStartOffset;
		/// <summary>
		/// Scroll position relative to the chart-aligned position, captured when the chart is
		/// repopulated.
		/// </summary>
		Point _previousTopLeftOffset;
		DispatcherTimer _autoCenterTimer;

		#region Zoom
        /// <summary>
        /// Gets or sets the zoom factor.
        /// </summary>
        /// <value>The zoom.</value>
		public double Zoom {
			get { return GetZoom(ZoomSlider.Value); }
			set {
                // Values outside the slider's zoom range are ignored. Setting ZoomSlider.Value
                // raises ValueChanged, which re-enters this setter until the slider value stops
                // changing.
                if (value >= GetZoom(ZoomSlider.Minimum) && value <= GetZoom(ZoomSlider.Maximum)) {
                    Chart.Scale = value;

                    ZoomSlider.Value = GetSlider(value);

                    UpdateScrollSize();
                }
			}
		}
		#endregion


		public bool FullScreenChecked {
			get {
				return FullScreen.IsChecked;
			}
		}

		#region Constructors
        /// <summary>
        /// Creates a new instance of the FamilyChartViewer
        /// </summary>
		public FamilyChartViewer () {
			InitializeComponent ();

			Zoom = 1;

            // The year range must be set before moving the slider to its maximum.
            UpdateTimeSlider();

            TimeSlider.Value = TimeSlider.Maximum;

            RedrawChart();
		}

        /// <summary>Invoked when the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event occurs.</summary>
        /// <param name="e">The <see cref="T:System.Windows.EventArgs"/> object that contains the event data.</param>
        protected override void OnInitialized (EventArgs e) {
            ZoomSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ZoomSlider_ValueChanged);
            ZoomSlider.MouseDoubleClick += new MouseButtonEventHandler(ZoomSlider_MouseDoubleClick);

            _autoCenterTimer = new DispatcherTimer();

            ScrollViewer.ManipulationStarting += Chart_ManipulationStarting;
            ScrollViewer.ManipulationDelta += Chart_ManipulationDelta;
            ScrollViewer.ManipulationInertiaStarting += Chart_ManipulationInertiaStarting;

            Chart.ChartUpdated += Chart_ChartUpdated;

            Chart.Loaded += Chart_Loaded;
            Chart.SizeChanged += Chart_SizeChanged;
            SizeChanged += Viewer_SizeChanged;
            ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

            Chart.ChartPopulated += Chart_ChartPopulated;

            _autoCenterTimer.Interval = TimeSpan.FromMilliseconds(AutoCenterAnimationPauseDuration);
            _autoCenterTimer.Tick += OnAutoCenterPauseTimer;
            _autoCenterTimer.IsEnabled = false;

			TimeSlider.MouseDoubleClick += TimeSlider_MouseDoubleClick;
			TimeSlider.ValueChanged += TimeSlider_ValueChanged;
            base.OnInitialized (e);
        }
		#endregion

		#region Scrolling
        /// <summary>
        /// Called when Grid received ManipulationStarting notification.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Chart_ManipulationStarting (object sender, ManipulationStartingEventArgs e) {
            // Manipulation positions are reported relative to the ScrollViewer.
            e.ManipulationContainer = ScrollViewer;
        }

        /// <summary>
        /// Called when Grid received ManipulationDelta notification.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        static void Chart_ManipulationDelta (object sender, ManipulationDeltaEventArgs e) {
            FrameworkElement element = e.Source as FrameworkElement;

            if (element != null) {
                Matrix matrix = element.RenderTransform.Value;
                ManipulationDelta delta = e.DeltaManipulation;

                // Scaling about the element's centre, mapped through its current matrix, keeps a
                // pinch on its visual middle rather than its top-left.
                Point center = new Point (element.ActualWidth / 2, element.ActualHeight / 2);
                center = matrix.Transform (center);

                matrix.ScaleAt (delta.Scale.X, delta.Scale.Y, center.X, center.Y);
                matrix.Translate (e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);

                element.RenderTransform = new MatrixTransform (matrix);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when Grid received ManipulationInertiaStarting notification.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        static void Chart_ManipulationInertiaStarting (object sender, ManipulationInertiaStartingEventArgs e) {
            // Decelerations are per squared millisecond at 96 units per inch. Translation is 10
            // inches/s² = 10 × 96 / 1000² = 0.00096; rotation is 720 degrees/s² = 0.00072.
            e.TranslationBehavior = new InertiaTranslationBehavior {
                InitialVelocity = e.InitialVelocities.LinearVelocity,
                DesiredDeceleration = 10.0 * 96 / (1000.0 * 1000.0)
            };

            e.ExpansionBehavior = new InertiaExpansionBehavior {
                InitialVelocity = e.InitialVelocities.ExpansionVelocity,
                DesiredDeceleration = 0.1 * 96
            };

            e.RotationBehavior = new InertiaRotationBehavior {
                InitialVelocity = e.InitialVelocities.AngularVelocity,
                DesiredDeceleration = 720 / (1000.0 * 1000.0)
            };

            e.Handled = true;
        }

        /// <summary>
        /// Called when Chart has completed load.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Chart_Loaded (object sender, RoutedEventArgs e) {
            // Grid must be resized before scrolling, since the target offsets are measured from
            // its size.
            UpdateScrollSize ();
            AutoScrollToSelected ();
        }

        /// <summary>
        /// Called when the Chart size has changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Chart_SizeChanged (object sender, SizeChangedEventArgs e) {
            UpdateScrollSize ();
            // No recentre while the filtered display is on or another view or chart is showing;
            // the scroll size still follows.
            if (Settings.Default.Chart_DisplayFiltered
                || ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart
                || ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.FamilyChart) {
                return;
            }
            _autoCenterTimer.IsEnabled = true;
        }

        /// <summary>
        /// Called when the Viewer size has changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Viewer_SizeChanged (object sender, SizeChangedEventArgs e) {
            UpdateScrollSize ();

            // Unlike Chart_SizeChanged, this does not check the filter setting.
            if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart ||
                ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.FamilyChart) {
                return;
            }

            _autoCenterTimer.IsEnabled = true;
        }

		#region AutoScroll
        /// <summary>
        /// Called when Chart has completed an update.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Chart_ChartUpdated (object sender, EventArgs e) {
            UpdateTimeSlider ();
            TimeSlider.Value = TimeSlider.Maximum;
        }

        /// <summary>
        /// Called when Chart has been populated.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Chart_ChartPopulated(object sender, EventArgs e) {
            Point topLeft = GetTopLeftScrollOffset ();
            if (!Double.IsInfinity (topLeft.X) && !Double.IsInfinity (topLeft.Y)) {
                // Stores how far the current scroll sits from the chart-aligned position before
                // the new layout, so AutoScrollToSelected can restore the same relative position.
                _previousTopLeftOffset = new Point (Grid.ActualWidth - ScrollViewer.HorizontalOffset - topLeft.X,
                                                    Grid.ActualHeight - ScrollViewer.VerticalOffset - topLeft.Y);
            }

            // Forces layout now, so Chart and Grid sizes reflect the new content before offsets
            // are computed from them.
            UpdateLayout ();

            AutoScrollToSelected ();

            TimeSlider.Value = TimeSlider.Maximum;
        }

        /// <summary>
        /// Called when ZoomSlider value has been changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void ZoomSlider_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double> e) {
            Zoom = GetZoom (e.NewValue);
        }

        /// <summary>
        /// Called when ZoomSlider value has been double clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void ZoomSlider_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
            // Slider 6 is zoom 2.
            ZoomSlider.Value = GetSlider (2);
        }

        /// <summary>
        /// Called when the options menu has been closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void OptionsMenu_Closed (object sender, RoutedEventArgs e) {
            // Check changes only set a flag, so the chart is rebuilt once on close rather than per
            // toggle. The context menu and the Options submenu share these handlers.
            if (!redraw) {
                return;
            }
            redraw = false;
            RefreshChart ();
        }

        /// <summary>
        /// Called when a checkbox button has been checked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void MenuItem_Checked(object sender, RoutedEventArgs e) {
            redraw = true;
        }

        /// <summary>
        /// Called when a checkbox button has been unchecked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void MenuItem_Unchecked (object sender, RoutedEventArgs e) {
            redraw = true;
        }

        /// <summary>
        /// Called when TimeSlider value has been changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void TimeSlider_ValueChanged (object sender, RoutedPropertyChangedEventArgs<double> e) {
            Chart.DisplayYear = e.NewValue;
        }

        /// <summary>
        /// Called when TimeSlider value has been double clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void TimeSlider_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
            TimeSlider.Value = TimeSlider.Maximum;
        }

        /// <summary>
        /// Called when OnScrollChanged.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void ScrollViewer_ScrollChanged (object sender, ScrollChangedEventArgs e) {
            //keep the middle of the visible area in place when the extent changes
            if (e.ExtentWidthChange != 0 && e.ExtentWidthChange != e.ExtentWidth) {
                //horiz offset
                double ratio = e.ExtentWidthChange / (e.ExtentWidth - e.ExtentWidthChange);
                // Ratio is the growth relative to the old extent, and shifting by middle × ratio
                // keeps the same content point in the middle. Example: extent 1000 to 1500, offset
                // 100, viewport 400. The middle is 300, the ratio 0.5 and the new offset 250, so
                // the new middle is 450 = 300 × 1.5.
                double middle = e.HorizontalOffset + e.ViewportWidth / 2;
                ScrollToHorizontalOffset (e.HorizontalOffset + middle * ratio);
            }
            // Skipping a change equal to the whole extent avoids dividing by a zero old extent. A
            // scroll that changes no extent leaves both branches idle, so the scrolls made here
            // don't loop.
            if (e.ExtentHeightChange != 0 && e.ExtentHeightChange != e.ExtentHeight) {
                //vertical offset
                double ratio = e.ExtentHeightChange / (e.ExtentHeight - e.ExtentHeightChange);
                double middle = e.VerticalOffset + e.ViewportHeight / 2;
                ScrollToVerticalOffset (e.VerticalOffset + middle * ratio);
            }
        }

        /// <summary>
        /// Called on buttonclick from FamilyChart control
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void FamilyChart_Click (object sender, RoutedEventArgs e) {}

        /// <summary>
        /// Called on buttonclick from AncestorsChart control
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void AncestorsChart_Click (object sender, RoutedEventArgs e) {
            ChartViewManager.Instance.CurrentView = ChartViewManager.ChartView.AncestorsChart;
        }

        /// <summary>
        /// Called on buttonclick from PrintChart control
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        void Print (object sender, RoutedEventArgs e) {
            Print ();
        }
        #endregion
		#endregion

		#region Internals
        /// <summary>
        /// Prints the chart.
        /// </summary>
        internal void Print() {
            ChartPrintManager.PrintChart(null, this);
        }

        /// <summary>
        /// Gets the zoom.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        static double GetZoom (double d) {
            // Slider values below 5 map linearly to zooms below 1 (2.5 → 0.5, 5 → 1). From 5 up,
            // each slider unit is one zoom step (6 → 2). With the default slider range of 0 to 10,
            // zoom runs from 0 to 6.
            if (d < 5) {
                return d / 5;
            } else {
                return d - 4;
            }
        }

        /// <summary>
        /// Gets the slider.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        static double GetSlider (double d) {
            // Inverse of GetZoom. Zooms strictly between 0 and 1 become 5 × zoom (0.5 → 2.5);
            // anything else becomes zoom + 4 (1 → 5, 2 → 6).
            if (d > 0 && d < 1) {
                return 5 * d;
            } else {
                return d + 4;
            }
        }

        /// <summary>
        /// Gets the top left scroll offset.
        /// </summary>
        /// <returns></returns>
        Point GetTopLeftScrollOffset () {
            Point point = new Point ();
            if (Chart.ActualWidth == 0 || Chart.ActualHeight == 0) {
                return point;
            }
            Size size = new Size (Chart.ActualWidth * Zoom, Chart.ActualHeight * Zoom);

            //get top left scroll point
            point.X = ActualWidth + size.Width - 25;
            point.Y = ActualHeight + size.Height - 25;
            if (Double.IsInfinity (point.X) || Double.IsInfinity (point.Y)) {
                return new Point (0, 0);
            }
            return point;
        }

        /// <summary>
        /// Updates the scroll size.
        /// </summary>
        void UpdateScrollSize () {
            if (ActualWidth == 0 || ActualHeight == 0) {
                return;
            }
            Size size = new Size (Chart.ActualWidth * Zoom, Chart.ActualHeight * Zoom);
            // The grid is twice the viewport plus the scaled chart, less PanMargin, with the chart
            // centred in it, so each side gets a margin of viewport minus 25. At either end of the
            // scroll range 25 pixels of the chart stay in view. Example: a viewer 800 wide and a
            // chart 1000 wide at zoom 1 give a grid of 2550, with the chart starting at 775.
            Grid.Width = Math.Max (0, ActualWidth * 2 + size.Width - FamilyChartViewer.PanMargin);
            Grid.Height = Math.Max (0, ActualHeight * 2 + size.Height - FamilyChartViewer.PanMargin);
        }

		/// <summary>
		/// Helper method for automatically keeping the current scroll position showing the current object.
		/// </summary>
		void AutoScrollToSelected () {
            Point topLeft = GetTopLeftScrollOffset ();

            if (Chart.ActualWidth == 0 || Chart.ActualHeight == 0) {
                return;
            }

            Rect newRenderRect = Chart.SelectedNodeBounds;

            // With no selected node, the whole chart is centred instead.
            if (newRenderRect.IsEmpty) {
                //prepare for center (middle of the screen)
                topLeft.X += (ActualWidth - Chart.ActualWidth * Zoom) * 0.5;
                topLeft.Y += (ActualHeight - Chart.ActualHeight * Zoom) * 0.5;
            } else {
                // Restores the scroll relative to the chart, then moves it by the distance from
                // the primary node's centre to the selected node's centre. Bounds are in unscaled
                // chart units, hence the Zoom factor.
                topLeft.X += _previousTopLeftOffset.X;
                topLeft.Y += _previousTopLeftOffset.Y;

                Rect oldRenderRect = Chart.PrimaryNodeBounds;

                //prepare to move to the new render location
                Point offset = new Point (oldRenderRect.Left + oldRenderRect.Width * 0.5 - (newRenderRect.Left + newRenderRect.Width * 0.5),
                                          oldRenderRect.Top + oldRenderRect.Height * 0.5 - (newRenderRect.Top + newRenderRect.Height * 0.5));
                topLeft.X -= offset.X * Zoom;
                topLeft.Y -= offset.Y * Zoom;
            }

            ScrollToVerticalOffset (Grid.Height - topLeft.Y);
            ScrollToHorizontalOffset (Grid.Width - topLeft.X);

            _autoCenterTimer.IsEnabled = true;
		}

		/// <summary>
		/// Auto scroll timer callback.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnAutoCenterPauseTimer(object sender, EventArgs e) {
			// Disabled first so each request fires once; a DispatcherTimer otherwise repeats every
			// interval. Several size changes during the pause lead to one recentre.
			_autoCenterTimer.IsEnabled = false;
			AutoScrollToCenter();
		}

		/// <summary>
		/// Recenters the chart and animates the move.
		/// </summary>
		void AutoScrollToCenter() {
			//Calculate a new scroll location that makes the item appear centered in our scroll viewer.
			Point newLocation = GetTopLeftScrollOffset();
			newLocation.X += (ActualWidth - Chart.ActualWidth * Zoom) * 0.5;
			newLocation.Y += (ActualHeight - Chart.ActualHeight * Zoom) * 0.5;

			Rect newRenderRect = Chart.SelectedNodeBounds;

			if (!newRenderRect.IsEmpty) {
				Point center = new Point(Chart.ActualWidth * Zoom * 0.5, Chart.ActualHeight * Zoom * 0.5);
				Rect oldRenderRect = Chart.PrimaryNodeBounds;
				Point primaryCenter = new Point((oldRenderRect.Left + oldRenderRect.Width * 0.5) * Zoom,
					(oldRenderRect.Top + oldRenderRect.Height * 0.5) * Zoom);
				Vector offset = center - primaryCenter;
				// An axis is moved toward the primary node only when the scaled chart is larger
				// than the viewport on it; a chart that fits stays centred on that axis.
				if (Chart.ActualWidth * Zoom > ActualWidth) {
					newLocation.X += offset.X;
				}
				if (Chart.ActualHeight * Zoom > ActualHeight) {
					newLocation.Y += offset.Y;
				}
			}

			// get the current scroll location
			Point currentLocation = new Point(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset);

			double verticalOffset = Grid.Height - newLocation.Y;
			double horizontalOffset = Grid.Width - newLocation.X;

			ScrollToVerticalOffset(verticalOffset);
			ScrollToHorizontalOffset(horizontalOffset);

			// animate from the old location to the new one.
			double deltaX = horizontalOffset - currentLocation.X;
			double deltaY = verticalOffset - currentLocation.Y;
			if (Double.IsInfinity(deltaX) || Double.IsInfinity(deltaY) || Double.IsNaN(deltaX) || Double.IsNaN(deltaY)) {
				return;
			}
			// The scroll has already jumped by this delta. Translating the grid by the delta and
			// animating it to 0 makes the content slide from the old spot to the new one.
			AnimateChart(new Point(deltaX, deltaY));
		}

		//our animation method. Change the AccelerationRatio and DecelerationRatio properties to your likings.
		void AnimateChart(Point endLocation) {
			DoubleAnimation ha = new DoubleAnimation(endLocation.X, 0, new Duration(TimeSpan.FromMilliseconds(AutoCenterAnimationDuration)));
			// Ratios of 0.5 each ease in and out; WPF rejects a sum above 1.
			ha.AccelerationRatio = 0.5;
			ha.DecelerationRatio = 0.5;
			DoubleAnimation va = new DoubleAnimation(endLocation.Y, 0, new Duration(TimeSpan.FromMilliseconds(AutoCenterAnimationDuration)));
			va.AccelerationRatio = 0.5;
			va.DecelerationRatio = 0.5;

			// Create the translateTransform and apply it to the container on the ScrollViewer
			TranslateTransform tt = new TranslateTransform();
			// A new TranslateTransform replaces any earlier one, including one still animating.
			Grid.RenderTransform = tt;

			// Start animating
			tt.BeginAnimation(TranslateTransform.XProperty, ha);
			tt.BeginAnimation(TranslateTransform.YProperty, va);
		}

        /// <summary>
        /// Updates the TimeSlide control.
        /// </summary>
        void UpdateTimeSlider () {
            TimeSlider.Maximum = DateTime.Now.Year;
            // The range reaches one year before the chart's earliest year and always covers at
            // least the last ten years.
            TimeSlider.Minimum = Math.Min (DateTime.Now.Year - 10, Chart.MinimumYear - 1);
            // LargeChange is a tenth of the year range, at least 2. Example: a 150-year range
            // gives 15, while a 10-year range gives 1, raised to 2.
            TimeSlider.LargeChange = Math.Max (2, (int)((TimeSlider.Maximum - TimeSlider.Minimum) / 10));
        }
		#endregion

		#region Zooming
        /// <summary>
        /// Raises the PreviewMouseWheel event.
        /// </summary>
        /// <param name="e">e.</param>
        /// <seealso cref="E:UIElement.PreviewMouseWheel"/>
        protected override void OnPreviewMouseWheel (System.Windows.Input.MouseWheelEventArgs e) {
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0) {
                e.Handled = true;
                // Ctrl+wheel steps by the slider's LargeChange in zoom units, not slider units.
                // Ctrl and Shift together change both zoom and year.
                Zoom += e.Delta > 0 ? ZoomSlider.LargeChange : -ZoomSlider.LargeChange;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0) {
                e.Handled = true;
                Slider s = TimeSlider;
                s.Value += e.Delta > 0 ? s.SmallChange : -s.SmallChange;
            }

            base.OnPreviewMouseWheel (e);
        }
        #endregion

		#region Movement
        /// <summary>
        /// Raises the PreviewMouseDown event.
        /// </summary>
        /// <param name="e">e.</param>
        /// <seealso cref="E:UIElement.PreviewMouseDown"/>
        protected override void OnPreviewMouseDown (System.Windows.Input.MouseButtonEventArgs e) {
            // Panning starts only on the background around the chart. The capture keeps panning
            // while the pointer is outside the control, until release.
            if (ScrollViewer.IsMouseOver && !Chart.IsMouseOver) {
                _scrollStartPoint = e.GetPosition(this);
                _scrollStartOffset.X = ScrollViewer.HorizontalOffset;
                _scrollStartOffset.Y = ScrollViewer.VerticalOffset;

                // The scroll cursor appears only when there is something to scroll.
                Cursor = ScrollViewer.ExtentWidth > ScrollViewer.ViewportWidth || ScrollViewer.ExtentHeight > ScrollViewer.ViewportHeight
                    ? Cursors.ScrollAll
                    : Cursors.Arrow;

                CaptureMouse();
            }
            base.OnPreviewMouseDown (e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewMouseMove"/> routed event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewMouseMove (System.Windows.Input.MouseEventArgs e) {
            if (IsMouseCaptured) {
                Point p = e.GetPosition(this);
                // Both branches reduce to start minus current position, so the content follows the
                // pointer: dragging right by 30 scrolls left by 30.
                Point offset = new Point(p.X > _scrollStartPoint.X ? -(p.X - _scrollStartPoint.X) : _scrollStartPoint.X - p.X,
                                          p.Y > _scrollStartPoint.Y ? -(p.Y - _scrollStartPoint.Y) : _scrollStartPoint.Y - p.Y);
                ScrollToHorizontalOffset(_scrollStartOffset.X + offset.X);
                ScrollToVerticalOffset(_scrollStartOffset.Y + offset.Y);
            }
            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Raises the PreviewMouseUp event.
        /// </summary>
        /// <param name="e">e.</param>
        /// <seealso cref="E:UIElement.PreviewMouseUp"/>
        protected override void OnPreviewMouseUp (System.Windows.Input.MouseButtonEventArgs e) {

            if(IsMouseCaptured) {
                Cursor = Cursors.Arrow;
                ReleaseMouseCapture();
            }
            

            base.OnPreviewMouseUp (e);
        }
        #endregion

		/// <summary>
		/// Set by any check change in the options menus and cleared when a menu closes.
		/// </summary>
		bool redraw;

		#region Toggle fullscreen
        /// <summary>
        /// Toggle the Fullscreen mode.
        /// </summary>
		void ToggleFullScreen (object sender, RoutedEventArgs e) {
            OnPropertyChanged (nameof(FullScreenChecked));

            // The window style changes only while maximized; Chart_FullScreenMode chooses between
            // borderless and a normal border.
            if (((Window)Application.Current.MainWindow).WindowState == WindowState.Maximized) {
                ((Window)Application.Current.MainWindow).WindowStyle = Settings.Default.Chart_FullScreenMode
                    ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            }
        }
        #endregion

        #region Updating the chart
        /// <summary>
        /// Redraws the chart.
        /// </summary>
		void RedrawChart () {
            Chart.InvalidateVisual ();
            // Unlike RefreshChart, this also raises the chart-updated notification, which resets
            // the year slider once Chart_ChartUpdated is attached.
            Chart.OnChartUpdated ();
            Chart.UpdateChart ();
		}

        /// <summary>
        /// Updates the chart and refreshes the display.
        /// </summary>
		public void RefreshChart () {
			Chart.InvalidateVisual ();
			Chart.UpdateChart ();
		}
        #endregion

        #region Scrolling
        /// <summary>
        /// Scroll the content on the Y axis to a specific position.
        /// </summary>
        /// <param name="y">The new value for the Y axis.</param>
        void ScrollToVerticalOffset (double y) {
            // Offsets derived from sizes can be infinite or NaN before layout; they are dropped
            // here instead of reaching the ScrollViewer.
            if (Double.IsInfinity (y) || Double.IsNaN (y)) {
                return;
            }
            ScrollViewer.ScrollToVerticalOffset (y);
        }

        /// <summary>
        /// Scroll the content on the X axis to a specific position.
        /// </summary>
        /// <param name="x">The new value for the X axis.</param>
        void ScrollToHorizontalOffset (double x) {
            if (Double.IsInfinity (x) || Double.IsNaN (x)) {
                return;
            }
            ScrollViewer.ScrollToHorizontalOffset (x);
        }
		#endregion

		#region INotifyPropertyChanged Members
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Called when [property changed].
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public virtual void OnPropertyChanged (string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
			}
		}
		#endregion
	}
}

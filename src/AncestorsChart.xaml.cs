using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telvozo.MyFamilyTreeLocalization;
using Point = System.Windows.Point;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Represents a chart containing five generations of ancestors for the current person.
	/// </summary>
	public sealed partial class AncestorsChart
	{
		private const double AnimationPauseDuration = 350;
		private const double NodeFadeInDuration = 250;
		private const double NewPersonAnimationDuration = 100;
		private const double ColumnSpace = 20;

		private readonly DispatcherTimer _repopulationAnimationTimer;
		private readonly DoubleAnimation _fadeInAnimationTimer;
		private readonly List<AncestorsColumn> _columns;
		private readonly AncestorsLogic _logic;

		private Size _totalSize;
		private double _scale;
		private Rect _selectedNodeBounds;
		private bool _populating;
		private Person _newPerson;
		private bool redraw;

		/// <summary>
		/// Occurs when the chart's layout is updated.
		/// </summary>
		public event EventHandler ChartUpdated;

		/// <summary>
		/// Called when the chart's layout is updated.
		/// </summary>
		public void OnChartUpdated()
		{
			if (ChartUpdated != null)
			{
				ChartUpdated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the chart is populated.
		/// </summary>
		public event EventHandler ChartPopulated;

		/// <summary>
		/// Called when the chart is populated.
		/// </summary>
		private void OnChartPopulated()
		{
			if (ChartPopulated != null)
			{
				ChartPopulated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The chart's scaling vector.
		/// </summary>
		public double Scale 
		{
			get { return _scale; }
			set
			{
				if (_scale != value)
				{
					_scale = value;
					// A LayoutTransform changes the size the chart reports to layout, not just how
					// it is drawn. A new transform is created only when the value changes.
					LayoutTransform = new ScaleTransform(_scale, _scale);
				}
			}
		}

		/// <summary>
		/// Gets and sets which year the chart should be displayed for.
		/// </summary>
		public double DisplayYear
		{
			get { return _logic.DisplayYear;}
			set
			{
				_logic.DisplayYear = value;
				InvalidateVisual();
			}
		}

		/// <summary>
		/// Gets the minimum year that can be shown in the chart.
		/// </summary>
		public double MinimumYear
		{
			get { return _logic.MinimumYear; }
		}

		/// <summary>
		/// Gets the bounds of the current primary person node.
		/// </summary>
		public Rect PrimaryNodeBounds
		{
			get { return _logic.GetNodeBounds(Data.Instance.People.Current); }
		}

		/// <summary>
		/// Gets the bounds of the currently selected person node.
		/// </summary>
		public Rect SelectedNodeBounds
		{
			get { return _selectedNodeBounds; }
		}

		/// <summary>
		/// Gets the number of displayed nodes on the chart.
		/// </summary>
		public int NodeCount
		{
			get { return _logic.PersonLookup.Count; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AncestorsChart"/> class.
		/// </summary>
		public AncestorsChart()
		{
			_repopulationAnimationTimer = new DispatcherTimer();
			_fadeInAnimationTimer = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(NodeFadeInDuration)));
			
			_columns = new List<AncestorsColumn>();

			_totalSize = new Size(0, 0);
			_selectedNodeBounds = Rect.Empty;
			redraw = true;

			PrepareChartElement(this);

			_logic = new AncestorsLogic();
			_logic.NodeClickHandler = OnNodeClick;

			// The handlers are hooked only if a people collection exists when the chart is
			// constructed.
			if (Data.Instance.People != null)
			{
				Data.Instance.People.ContentChanged += PeopleOnContentChanged;
				Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
				IsVisibleChanged += Ancestors_IsVisibleChanged;
			}

			ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;

			InitializeComponent();
		}

		/// <summary>
		/// Called when the control's visibility is changed.
		/// </summary>
		/// <param name="sender">The object that raised the method call.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> containing information about the event.</param>
		private void Ancestors_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The chart repopulates only while the ancestors chart is the active chart view.
			if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart
				|| ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.AncestorsChart
				|| _populating)
			{
				return;
			}

			_selectedNodeBounds = _logic.GetNodeBounds(Data.Instance.People.Current);
			Populate();
		}

		/// <summary>
		/// Called when the chart control is first accessed.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			// The chart is built before the Initialized event is raised.
			UpdateChart();
			base.OnInitialized(e);
		}
		/// <summary>
		/// Makes a chart draw crisp: its node boxes and lines are snapped to device pixels.
		/// </summary>
		/// <param name="element">The chart.</param>
		internal static void PrepareChartElement(FrameworkElement element)
		{
			element.SnapsToDevicePixels = true;
			element.UseLayoutRounding = true;
		}

		#region Rendering

		/// <summary>
		/// Gets the number of visual child elements within this element.
		/// </summary>
		protected override int VisualChildrenCount
		{
			// Only the columns are visual children. Outlines and connectors are drawn directly in
			// OnRender.
			get { return _columns.Count; }
		}

		/// <summary>
		/// Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)"/>, returning the visual child at the specified index from a collection of child elements.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return _columns[index];
		}
		#endregion

		#region Layout

		/// <summary>
		/// Measures the layout of the control.
		/// </summary>
		/// <param name="availableSize">The available <see cref="T:System.Windows.Size"/> that a parent element can give to the child elements.</param>
		/// <returns>The desired size of the element in layout.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// The given size is ignored and columns are measured unconstrained, so each takes its
			// natural size and the chart may grow beyond its parent.
			availableSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

			foreach (AncestorsColumn column in _columns)
			{
				column.Measure(availableSize);
			}

			return ArrangeColumns(false);
		}

		/// <summary>
		/// Arranges the layout of the control.
		/// </summary>
		/// <param name="finalSize">The final <see cref="Size"/> the element should use to arrange itself and its children.</param>
		/// <returns>The actual size that is used after the element is arranged in layout.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			return ArrangeColumns(true);
		}
		#endregion

		/// <summary>
		/// Called when the chart is rendered.
		/// </summary>
		/// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// This is false during the pause in Populate, so outlines and connectors are not drawn
			// while most nodes are hidden. OnAnimationTimer sets it back.
			if (redraw)
			{
				if (Properties.Settings.Default.Chart_DisplayOutline)
				{
					DrawGenerationOutlines(drawingContext);
				}

				foreach (ParentAncestorsConnector connector in _logic.Connections)
				{
					connector.Draw(drawingContext);
				}
			}
		}
		#region Events

		/// <summary>
		/// Called when the application theme is changed.
		/// </summary>
		private void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.Chart
				|| ChartViewManager.Instance.CurrentView != ChartViewManager.ChartView.AncestorsChart
				|| _populating)
			{
				return;
			}

			UpdateChart();
		}

		/// <summary>
		/// Called when the animation timer ticks.
		/// </summary>
		/// <param name="sender">The object that raised the method call.</param>
		/// <param name="e">The <see cref="EventArgs"/> containing information about the event.</param>
		private void OnAnimationTimer(object sender, EventArgs e)
		{
			_repopulationAnimationTimer.IsEnabled = false;
			_repopulationAnimationTimer.Stop();
			// Only the nodes hidden by Populate fade in, so the current person's node is not
			// animated again. All of them share one 0-to-1 opacity animation.
			IEnumerable<NodeContainer> containers = _logic.PersonLookup.Values.Where(connector => connector.Node.Visibility != Visibility.Visible);
			foreach (NodeContainer container in containers)
			{
				container.Node.Visibility = Visibility.Visible;
				container.Node.BeginAnimation(OpacityProperty, _fadeInAnimationTimer);
			}
			redraw = true;
			InvalidateVisual();

			_populating = false;
		}
		#endregion

		#region Boilerplate events

		/// <summary>
		/// Called when the current person is changed.
		/// </summary>
		private void PeopleOnCurrentChanged(object sender, EventArgs e)
		{
			if (!IsVisible || _populating)
			{
				return;
			}

			// These bounds are read before Populate clears and rebuilds the nodes, so they come
			// from the chart as last laid out.
			_selectedNodeBounds = _logic.GetNodeBounds(Data.Instance.People.Current);

			Populate();
		}

		/// <summary>
		/// Called when there are updates to the people collection.
		/// </summary>
		/// <param name="sender">The object that raised the method call.</param>
		/// <param name="e">The <see cref="PersonContentChangedEventArgs"/> containing information about the event.</param>
		private void PeopleOnContentChanged(object sender, PersonContentChangedEventArgs e)
		{
			if (!IsVisible || _populating)
			{
				return;
			}

			// This must be set before UpdateChart, which calls AnimateNewPerson.
			_newPerson = e.NewPerson;
			_populating = true;
			UpdateChart();
			InvalidateVisual();
			InvalidateArrange();
			InvalidateMeasure();
			// Layout is forced synchronously so that ChartUpdated listeners read the rebuilt node
			// positions. Unlike Populate, this path does not fade.
			UpdateLayout();
			OnChartUpdated();
			_populating = false;
		}
		#endregion

		/// <summary>
		/// Called when an ancestors node is clicked.
		/// </summary>
		/// <param name="sender">The object that raised the method call.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> containing information about the event.</param>
		private void OnNodeClick(object sender, RoutedEventArgs e)
		{
			AncestorsNode node = sender as AncestorsNode;
			if (node != null)
			{
				Data.Instance.People.Current = node.Person;
			}
		}

		/// <summary>
		/// Draws the chart generation outlines.
		/// </summary>
		/// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
		private void DrawGenerationOutlines(DrawingContext drawingContext)
		{
			// The same resource serves as the label's em size. Each resource must be defined,
			// since a missing one makes these casts fail.
			double yMod = (double)Application.Current.TryFindResource("GenerationOutlineOffset");
			
			FontFamily fontFamily = (FontFamily)Application.Current.TryFindResource("ChartGenerationFont");
			Brush labelForeground = (Brush)Application.Current.TryFindResource("ChartGenerationForeground");

			double labelBendOffset = 0.25;

			int generation = 1;
			foreach (AncestorsColumn column in _columns)
			{
				// Generation numbers follow column order, so the primary column is generation 1.
				FormattedText generationLabel = new FormattedText(string.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.Reports_Generation, generation), CultureInfo.CurrentUICulture, LocalizationManager.CurrentUIFlowDirection, new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, fontFamily), yMod, labelForeground);

				// DesiredSize includes the ColumnSpace margin, so it is removed here. A 1-unit
				// inset on each side keeps the 0.5 pen inside the column, for example a width of
				// 220 gives a rectangle 198 wide starting at X + 1.
				Vector chartSize = new Vector(column.DesiredSize.Width - ColumnSpace - 2, column.DesiredSize.Height - 2);
				Rect rect = new Rect(new Point(column.Location.X + 1, (column.Location.Y) + 1), chartSize);

				// The guideline set snaps the thin outline to device pixels, and it is popped
				// after the label so it also covers the text.
				GuidelineSet gs = new GuidelineSet();
				gs.GuidelinesX.Add(rect.X + labelBendOffset);
				gs.GuidelinesY.Add(rect.Y + labelBendOffset);
				drawingContext.PushGuidelineSet(gs);
				drawingContext.DrawRectangle(null, new Pen(labelForeground, 0.5), rect);

				DiagramHelpers.DrawText(drawingContext, generationLabel, rect.TopLeft.X, rect.TopLeft.Y);
				drawingContext.Pop();

				generation++;
			}
		}

		/// <summary>
		/// Clears the generation chart.
		/// </summary>
		private void Clear()
		{
			foreach (AncestorsColumn column in _columns)
			{
				column.Clear();
				// Each column is removed as a visual child before the list is cleared, so the two
				// stay in step.
				RemoveVisualChild(column);
			}
			_columns.Clear();

			_logic.Clear();
		}

		/// <summary>
		/// Populates the chart.
		/// </summary>
		private void Populate()
		{
			// This stays true until OnAnimationTimer runs, which blocks the people, visibility and
			// theme handlers from repopulating during the fade.
			_populating = true;
			UpdateChart();

			// Every node except the current person's is hidden, so only the selected node stays on
			// screen until the fade-in.
			foreach (NodeContainer container in _logic.PersonLookup.Values.Where(connector => connector.Node.Person != Data.Instance.People.Current))
			{
				container.Node.Visibility = Visibility.Hidden;
			}
			redraw = false;
			InvalidateVisual();
			InvalidateArrange();
			InvalidateMeasure();

			_repopulationAnimationTimer.Interval = TimeSpan.FromMilliseconds(AnimationPauseDuration);
			// Removing before adding keeps exactly one Tick handler however many times Populate
			// runs.
			_repopulationAnimationTimer.Tick -= OnAnimationTimer;
			_repopulationAnimationTimer.Tick += OnAnimationTimer;

			_repopulationAnimationTimer.IsEnabled = true;
			_repopulationAnimationTimer.Start();

			OnChartPopulated();
		}

		/// <summary>
		/// Updates the chart.
		/// </summary>
		public void UpdateChart()
		{
			AncestorsColumn column = null;

			// With no people collection the existing columns are left as they are.
			if (Data.Instance.People == null)
			{
				return;
			}

			Clear();

			if (Data.Instance.People.Current != null)
			{
				column = _logic.CreatePrimaryColumn(Data.Instance.People.Current, 1);
			}
			else
			{
				// With no current person the chart is left empty after Clear.
				return;
			}

			if (column != null)
			{
				column.Margin = new Thickness(0, 0, ColumnSpace, 0);
				AddColumn(column);
			}

			// Five columns means the primary person plus four parent generations (i = 1 to 4).
			for (int i = 1, columnCount = 5; i < columnCount; i++)
			{
				// Once a column comes back null, every later call returns null at once.
				column = AddParentColumn(column, i, columnCount);
			}

			OnChartUpdated();
			AnimateNewPerson();
		}

		/// <summary>
		/// Creates and adds a column of parent nodes.
		/// </summary>
		/// <param name="column">The previous generation's column.</param>
		/// <param name="columnNumber">The current column number.</param>
		/// <param name="numberOfColumns">The total number of columns that will be shown.</param>
		/// <returns>Returns the newly created column.</returns>
		private AncestorsColumn AddParentColumn(AncestorsColumn column, double columnNumber, double numberOfColumns)
		{
			if (column == null)
			{
				return null;
			}

			List<ParentSet> parentRow = AncestorsLogic.GetParents(column);
			AncestorsColumn parentColumn = null;

			if (parentRow.Count != 0)
			{
				parentColumn = _logic.CreateParentRow(parentRow, columnNumber, numberOfColumns);
			}

			if (parentColumn != null)
			{
				parentColumn.Margin = new Thickness(0, 0, ColumnSpace, 0);
				InsertColumn(parentColumn);
			}

			// A column with no nodes is still returned and used for the next generation, even
			// though it was not added as a child.
			return parentColumn;
		}

		/// <summary>
		/// Adds the column to the chart control.
		/// </summary>
		/// <param name="column">The column to add.</param>
		private void AddColumn(AncestorsColumn column)
		{
			// Only columns with nodes become visual children. _columns must match the added visual
			// children exactly, because VisualChildrenCount and GetVisualChild read from it.
			if (column != null && column.NodeCount > 0)
			{
				AddVisualChild(column);
				_columns.Add(column);
			}
		}

		/// <summary>
		/// Adds a parent column to the chart control.
		/// </summary>
		/// <param name="column">The column to add.</param>
		private void InsertColumn(AncestorsColumn column)
		{
			if (column != null && column.NodeCount > 0)
			{
				AddVisualChild(column);
				_columns.Add(column);
			}
		}

		/// <summary>
		/// Animates new nodes.
		/// </summary>
		private void AnimateNewPerson()
		{
			// Animate new node
			if (_newPerson == null)
			{
				return;
			}

			AncestorsNode node = _logic.GetDiagramNode(_newPerson);
			if (node != null)
			{
				ScaleTransform scaleTransform = new ScaleTransform();
				DoubleAnimation scaleTransformAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(NewPersonAnimationDuration)));

				scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleTransformAnimation);
				scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleTransformAnimation);
				node.RenderTransform = scaleTransform;
			}

			// This is cleared even if no node was found, so a person is scaled in at most once.
			_newPerson = null;
		}

		/// <summary>
		/// Arranges the child columns.
		/// </summary>
		/// <param name="arrange">Whether the chart should be re-arranged or just measured.</param>
		/// <returns>The total size of the chart.</returns>
		private Size ArrangeColumns(bool arrange)
		{
			double whereToDraw = 0;
			Rect size = new Rect();
			Size chartSize = new Size(0, 0);

			foreach (AncestorsColumn column in _columns)
			{
				size.Width = column.DesiredSize.Width;
				size.Height = column.DesiredSize.Height;
				// Width accumulates the columns' desired widths, which include their ColumnSpace
				// right margin.
				chartSize.Width = whereToDraw + column.DesiredSize.Width;
				chartSize.Height = Math.Max(chartSize.Height, size.Height);

				// _totalSize holds the size found by the previous pass, so the measure pass that
				// runs first leaves it set for the arrange pass. Columns are centred vertically in
				// the tallest one, for example a total height of 400 and a column of 200 give Y =
				// 100. On the very first pass the height is 0, so columns are top-aligned.
				if (_totalSize.Height != 0)
				{
					size.Y = (_totalSize.Height - column.DesiredSize.Height) * 0.5;
				}
				else
				{
					size.Y = 0;
				}
				size.X = whereToDraw;

				if (arrange)
				{
					column.Arrange(size);
					column.Location = size.TopLeft;
				}

				whereToDraw += size.Width;
			}
			_totalSize = chartSize;

			return chartSize;
		}
	}
}

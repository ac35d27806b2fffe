using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Represents a chart of the current person's family: the person's row with siblings and
	/// spouses, rows of parents above and rows of children below.
	/// </summary>
	public sealed class FamilyChart : FrameworkElement
	{
		private const double AnimationPauseDuration = 350;
		private const double NodeFadeInDuration = 250;
		private const double RowSpace = 40;

		/// <summary>
		/// Generations shown above and below the current person while Chart_DisplayGenerations is
		/// off; with it on, every generation is shown.
		/// </summary>
		private const int LimitedGenerations = 2;

		private readonly DispatcherTimer _repopulationAnimationTimer;
		private readonly DoubleAnimation _fadeInAnimation;
		private readonly List<FamilyRow> _rows;
		private readonly FamilyLogic _logic;

		private double _scale;
		private Rect _selectedNodeBounds;
		private bool _populating;
		private bool _redraw;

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
					LayoutTransform = new ScaleTransform(_scale, _scale);
				}
			}
		}

		/// <summary>
		/// Gets and sets which year the chart should be displayed for.
		/// </summary>
		public double DisplayYear
		{
			get { return _logic.DisplayYear; }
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

		public FamilyChart()
		{
			_repopulationAnimationTimer = new DispatcherTimer();
			_fadeInAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(NodeFadeInDuration)));
			_rows = new List<FamilyRow>();
			_selectedNodeBounds = Rect.Empty;
			_redraw = true;

			AncestorsChart.PrepareChartElement(this);

			_logic = new FamilyLogic();
			_logic.NodeClickHandler = OnNodeClick;

			if (Data.Instance.People != null)
			{
				Data.Instance.People.ContentChanged += PeopleOnContentChanged;
				Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
				IsVisibleChanged += FamilyChart_IsVisibleChanged;
			}

			ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
		}

		protected override void OnInitialized(EventArgs e)
		{
			UpdateChart();
			base.OnInitialized(e);
		}

		protected override int VisualChildrenCount
		{
			get { return _rows.Count; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return _rows[index];
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (FamilyRow row in _rows)
			{
				row.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			}

			return ArrangeRows(false);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			return ArrangeRows(true);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// Off during the pause in Populate, while most nodes are hidden.
			if (!_redraw)
			{
				return;
			}

			foreach (ChildFamilyConnector connector in _logic.ChildConnections)
			{
				connector.Draw(drawingContext);
			}

			foreach (MarriedFamilyConnector connector in _logic.MarriageConnections)
			{
				connector.Draw(drawingContext);
			}
		}

		private bool IsActiveChart
		{
			get
			{
				return ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Chart
					&& ChartViewManager.Instance.CurrentView == ChartViewManager.ChartView.FamilyChart;
			}
		}

		private void FamilyChart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!IsActiveChart || _populating)
			{
				return;
			}

			_selectedNodeBounds = _logic.GetNodeBounds(Data.Instance.People.Current);
			Populate();
		}

		private void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			if (!IsActiveChart || _populating)
			{
				return;
			}

			UpdateChart();
		}

		private void OnAnimationTimer(object sender, EventArgs e)
		{
			_repopulationAnimationTimer.Stop();

			foreach (NodeContainer container in _logic.PersonLookup.Values.Where(container => container.Node.Visibility != Visibility.Visible))
			{
				container.Node.Visibility = Visibility.Visible;
				container.Node.BeginAnimation(OpacityProperty, _fadeInAnimation);
			}

			_redraw = true;
			InvalidateVisual();
			_populating = false;
		}

		private void PeopleOnCurrentChanged(object sender, EventArgs e)
		{
			if (!IsVisible || _populating)
			{
				return;
			}

			_selectedNodeBounds = _logic.GetNodeBounds(Data.Instance.People.Current);
			Populate();
		}

		private void PeopleOnContentChanged(object sender, PersonContentChangedEventArgs e)
		{
			if (!IsVisible || _populating)
			{
				return;
			}

			_populating = true;
			UpdateChart();
			InvalidateVisual();
			InvalidateMeasure();
			UpdateLayout();
			OnChartUpdated();
			_populating = false;
		}

		private void OnNodeClick(object sender, RoutedEventArgs e)
		{
			FamilyNode node = sender as FamilyNode;
			if (node != null)
			{
				Data.Instance.People.Current = node.Person;
			}
		}

		private void Clear()
		{
			foreach (FamilyRow row in _rows)
			{
				row.Clear();
				RemoveVisualChild(row);
			}
			_rows.Clear();

			_logic.Clear();
		}

		/// <summary>
		/// Rebuilds the chart and fades in every node but the current person's.
		/// </summary>
		private void Populate()
		{
			_populating = true;
			UpdateChart();

			foreach (NodeContainer container in _logic.PersonLookup.Values.Where(container => container.Node.Person != Data.Instance.People.Current))
			{
				container.Node.Visibility = Visibility.Hidden;
			}
			_redraw = false;
			InvalidateVisual();
			InvalidateMeasure();

			_repopulationAnimationTimer.Interval = TimeSpan.FromMilliseconds(AnimationPauseDuration);
			_repopulationAnimationTimer.Tick -= OnAnimationTimer;
			_repopulationAnimationTimer.Tick += OnAnimationTimer;
			_repopulationAnimationTimer.Start();

			OnChartPopulated();
		}

		/// <summary>
		/// Updates the chart.
		/// </summary>
		public void UpdateChart()
		{
			if (Data.Instance.People == null)
			{
				return;
			}

			Clear();

			Person current = Data.Instance.People.Current;
			if (current == null)
			{
				return;
			}

			FamilyRow primaryRow = _logic.CreatePrimaryRow(current, 1, 1, true, true, Settings.Default.Chart_DisplayPreviousSpouses);
			AddRow(primaryRow, false);

			int generations = Settings.Default.Chart_DisplayGenerations ? int.MaxValue : LimitedGenerations;

			FamilyRow row = primaryRow;
			for (int i = 0; i < generations; i++)
			{
				List<Person> parents = FamilyLogic.GetParents(row);
				if (parents.Count == 0)
				{
					break;
				}

				row = _logic.CreateParentRow(parents, 1, 1, true);
				AddRow(row, true);
			}

			row = primaryRow;
			for (int i = 0; i < generations; i++)
			{
				List<Person> children = FamilyLogic.GetChildren(row);
				if (children.Count == 0)
				{
					break;
				}

				row = _logic.CreateChildrenRow(children, 1, 1, true);
				AddRow(row, false);
			}

			InvalidateMeasure();
			OnChartUpdated();
		}

		/// <summary>
		/// Adds a row holding nodes to the chart, above the others when it is a parents' row.
		/// </summary>
		private void AddRow(FamilyRow row, bool onTop)
		{
			if (row.NodeCount == 0)
			{
				return;
			}

			AddVisualChild(row);
			if (onTop)
			{
				_rows.Insert(0, row);
			}
			else
			{
				_rows.Add(row);
			}
		}

		/// <summary>
		/// Stacks the rows top to bottom with RowSpace between them, each centred on the widest.
		/// </summary>
		private Size ArrangeRows(bool arrange)
		{
			double width = 0;
			double y = 0;

			foreach (FamilyRow row in _rows)
			{
				width = Math.Max(width, row.DesiredSize.Width);
			}

			foreach (FamilyRow row in _rows)
			{
				Rect rect = new Rect((width - row.DesiredSize.Width) * 0.5, y, row.DesiredSize.Width, row.DesiredSize.Height);
				if (arrange)
				{
					row.Arrange(rect);
					row.Location = rect.TopLeft;
				}

				y += row.DesiredSize.Height + RowSpace;
			}

			return new Size(width, _rows.Count == 0 ? 0 : y - RowSpace);
		}
	}
}

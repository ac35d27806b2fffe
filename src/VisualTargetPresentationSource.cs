using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The presentation source of a visual tree that runs on its own thread and is shown in
	/// another thread's window through a HostVisual. The root element is measured and arranged
	/// at its own size.
	/// </summary>
	public class VisualTargetPresentationSource : PresentationSource
	{
		private readonly VisualTarget _visualTarget;

		public VisualTargetPresentationSource(HostVisual hostVisual)
		{
			_visualTarget = new VisualTarget(hostVisual);
		}

		public override Visual RootVisual
		{
			get { return _visualTarget.RootVisual; }
			set
			{
				Visual oldRoot = _visualTarget.RootVisual;
				_visualTarget.RootVisual = value;
				RootChanged(oldRoot, value);

				var rootElement = value as UIElement;
				if (rootElement != null)
				{
					rootElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					rootElement.Arrange(new Rect(rootElement.DesiredSize));
				}
			}
		}

		public override bool IsDisposed
		{
			get { return false; }
		}

		protected override CompositionTarget GetCompositionTargetCore()
		{
			return _visualTarget;
		}
	}
}

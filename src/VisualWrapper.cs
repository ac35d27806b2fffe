using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Places a single visual, such as a HostVisual whose content is built on another thread,
	/// in the element tree.
	/// </summary>
	public class VisualWrapper : FrameworkElement
	{
		private Visual _child;

		public Visual Child
		{
			get { return _child; }
			set
			{
				if (_child != null)
					RemoveVisualChild(_child);
				_child = value;
				if (_child != null)
					AddVisualChild(_child);
			}
		}

		protected override int VisualChildrenCount
		{
			get { return _child == null ? 0 : 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return _child;
		}
	}
}

using System.Windows.Controls;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A column of a FamilyDisplayListView that sorts the list when its header is clicked.
	/// </summary>
	public class SortListViewColumn : GridViewColumn
	{
		private string _sortMemberPath;

		/// <summary>
		/// The property path the list is sorted by; without one, the path of the column's
		/// display binding.
		/// </summary>
		public string SortMemberPath
		{
			get
			{
				var binding = DisplayMemberBinding as Binding;
				return _sortMemberPath ?? (binding != null ? binding.Path.Path : null);
			}
			set { _sortMemberPath = value; }
		}
	}
}

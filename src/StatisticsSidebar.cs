using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Lists the family's counts by gender, living, age group and common surname. Choosing an
	/// entry filters the family data by its name; the entry matching the filter text is selected.
	/// </summary>
	public class StatisticsSidebar : ListBox
	{
		private readonly FilterStatistics _statistics = new FilterStatistics();
		private bool _updating;

		public event EventHandler<FilterChangedEventArgs> FilterChanged;

		public StatisticsSidebar()
		{
			IsVisibleChanged += (sender, e) => { if (IsVisible) Refresh(); };
		}

		/// <summary>
		/// Counts the family again.
		/// </summary>
		public void Refresh()
		{
			_statistics.UpdateStatistics();
			_updating = true;
			ItemsSource = _statistics.GenderDistribution.Concat(_statistics.LivingDistribution)
				.Concat(_statistics.AgeDistribution).Concat(_statistics.Surnames)
				.Select(n => new ListBoxItem { Content = n.Name + " (" + n.Count + ")", Tag = n.Name }).ToList();
			_updating = false;
		}

		/// <summary>
		/// Selects the entry whose name is the filter text, or none.
		/// </summary>
		public void UpdateControls(string filterText)
		{
			_updating = true;
			SelectedItem = Items.Cast<ListBoxItem>().FirstOrDefault(item => (string)item.Tag == filterText);
			_updating = false;
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			var item = SelectedItem as ListBoxItem;
			if (!_updating && item != null && FilterChanged != null)
				FilterChanged(this, new FilterChangedEventArgs((string)item.Tag));
		}
	}
}

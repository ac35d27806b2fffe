/*
 * Exports people's places to a KML file. Export asks for a file name and passes the report type
 * from the option controls to PlacesReport.ExportPlaces. It says when nothing was exported, and
 * otherwise offers to open the file. Both buttons return the application to the Places view with
 * no current action, then reset the choice to the first option.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
	public sealed partial class PlacesReportDialog : UserControl
	{
		public PlacesReportDialog()
		{
			this.InitializeComponent();
			this.OptionPlaces.IsChecked = true;
		}
		#region Methods

		// Private Methods

		void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Places;

			// Export
			this.Export();
			ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;

			this.Reset();
		}
		void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Places;

			ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
			this.Reset();
		}
		#endregion Methods 
		private void Reset()
		{
			this.OptionPlaces.IsChecked = true;
		}
		private void Export()
		{
			string[] filename = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Kml, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, String.Empty);
			// A cancelled dialog gives a null or empty name, and either one ends the export
			// without a message.
			string kmlfilename = filename == null ? null : filename[0];
			if (String.IsNullOrEmpty(kmlfilename))
			{
				return;
			}

			int places = PlacesReport.ExportPlaces(Data.Instance.People, kmlfilename, this.Options);
			// A zero count means no places were written, so the offer to open the file is skipped.
			if (places == 0)
			{
				MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.PlacesReport_NoPlaces, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_ExportResult, MessageBoxButton.OK);
				return;
			}

			MessageBoxResult result = MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.PlacesDialog_PlacesMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_ExportResult, MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				ProcessHelper.StartProcess(kmlfilename);
			}
		}
		/// <summary>
		/// Options are tested in a fixed order and the first checked one wins; if none is checked,
		/// the Places report is used.
		/// </summary>
		private PlacesReportType Options
		{
			get
			{
				if (this.OptionPlaces.IsChecked == true) return PlacesReportType.Places;
				if (this.OptionPlacesWithTimes.IsChecked == true) return PlacesReportType.PlacesWithTimes;
				if (this.OptionLifetimes.IsChecked == true) return PlacesReportType.Lifetimes;
				if (this.OptionPeopleMovements.IsChecked == true) return PlacesReportType.PeopleMovements;
				return PlacesReportType.Places;
			}
		}
	}
}

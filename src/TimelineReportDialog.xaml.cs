/*
 * Lets the user save the family timeline as an HTML web report and then choose whether to open it.
 * Both buttons return the application to the family timeline view and clear the current action.
 * Only Export writes a file: it asks for a save path, creates a WebReport of type Timeline at that
 * path and then offers to view it.
 */
using System.Windows;
using System.Windows.Controls;
using MessageBox;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class TimelineReportDialog : UserControl
    {
        public TimelineReportDialog()
        {
            InitializeComponent();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // The view is set before Export runs and the action is cleared after it, so both steps
            // still happen when Export returns early without writing a file.
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyTimeline;
            Export();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Just go again to the view where the report button was clicked
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyTimeline;
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        private void Export()
        {
            // Choose a file to save
            string[] strFiles = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Html, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, string.Empty);
            // A null result or an empty first path ends the export with nothing written and no
            // prompt shown.
            if (strFiles == null)
                return;
            string outputFile = strFiles[0];
            if (string.IsNullOrEmpty(outputFile))
                return;

            // Export report
            WebReportOptions options = new WebReportOptions();
            options.ReportType = WebReportType.Timeline;
            WebReport.CreateReport(options, outputFile);

            // Ask if user wants to view report now
            MessageBoxResult mbr = MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_DoYouWantToViewTheReport,
                Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_ExportResult, MessageBoxButton.YesNo, MessageBoxImage.None);
            // Any answer other than Yes leaves the written report unopened.
            if (mbr != MessageBoxResult.Yes)
                return;

            // View report
            ProcessHelper.StartProcess(outputFile);
        }

    }
}

/*
 * Exports a sources web report to an HTML file. Both buttons reset the shared
 * ApplicationViewManager to the Sources view with no pending action. Export then asks for a save
 * path, writes the report and offers to open it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class SourceReportDialog : UserControl
    {
        public SourceReportDialog()
        {
            InitializeComponent();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // The view is reset before Export runs, so it returns to Sources even if the save
            // prompt is cancelled.
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Sources; ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            Export();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Sources; ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        private void Export()
        {
            var path = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Html, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export, string.Empty);
            // ShowDialog yields an array or null, and only its first entry is used as the target
            // file.
            var filePath = path != null ? path[0] : null;
            // A null or empty path means nothing is chosen, so no report is written.
            if (string.IsNullOrEmpty(filePath)) return;
            {
                var webReportOptions = new WebReportOptions { ReportType = WebReportType.Sources };
                WebReport.CreateReport(webReportOptions, filePath);
                var result = MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Reports_DoYouWantToViewTheReport, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_ExportResult, MessageBoxButton.YesNo, MessageBoxImage.None);
                // The saved file is opened only when the user answers Yes.
                if (result == MessageBoxResult.Yes) ProcessHelper.StartProcess(filePath);
            }
        }
    }
}

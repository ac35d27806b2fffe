using System;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for ExtractMultimediaDialog.xaml
    /// </summary>
    public sealed partial class ExtractMultimediaDialog : UserControl
    {
        public ExtractMultimediaDialog()
        {
            this.InitializeComponent();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled folder dialog exports nothing and the dialog stays open.
            string folderPath = FileDialog.ShowFolderBrowserDialog(true);
            if (String.IsNullOrWhiteSpace(folderPath))
            {
                return;
            }

            // With no folder name, FileManager.ExportFiles copies into a new "Extracted files"
            // folder inside the chosen one.
            FileManager.ExportFiles(OptionPhotos.IsChecked == true,
                                    OptionStories.IsChecked == true,
                                    OptionAttachments.IsChecked == true,
                                    OptionAudioVideo.IsChecked == true,
                                    folderPath,
                                    String.Empty);

            // DefaultView also clears the Exporting action that MainWindow set on opening.
            ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
        }
    }
}

/*
 * Lets the user pick a GEDCOM version, a character encoding, whether to include files and a target
 * path, then runs the export. The constructor restores these choices from application settings.
 * The version combo box handler writes the version back and picks a matching encoding; the
 * initializing flag stops it from saving while the constructor sets indices. Save stores the file
 * option, maps the encoding selection to a name and calls the export, and both Save and Cancel
 * return to the diagram view and clear the shown path.
 */
using Brushes = System.Windows.Media.Brushes;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for ExportGedcomDialog.xaml
    /// </summary>
    public sealed partial class ExportGedcomDialog : UserControl
    {
        /// <summary>
        /// Path chosen through Browse; Save does nothing while it is null or empty.
        /// </summary>
        private string _filenameExport;
        /// <summary>
        /// True only inside the constructor, so SelectionChanged events raised by setting
        /// SelectedIndex there do not write settings back.
        /// </summary>
        private bool initializing;

        public ExportGedcomDialog()
        {
            initializing = true;
            this.InitializeComponent();

            // If both flags are set, 5.5.1 wins; index 0 is used only when neither is set.
            if (Properties.Settings.Default.UseGedcom551) 
                GedcomVersionSelection.SelectedIndex = 1;
            else if (Properties.Settings.Default.UseGedcom56)
                GedcomVersionSelection.SelectedIndex = 2;
            else
                GedcomVersionSelection.SelectedIndex = 0;

            // Same rule as the version handler: 5.5.1 or 5.6 gives index 0, which Save maps to
            // ASCII, and otherwise index 1 falls to the UTF-8 default.
            EncodingOptions.SelectedIndex = (Properties.Settings.Default.UseGedcom551
                                              || Properties.Settings.Default.UseGedcom56 ? 0 : 1);

            ExportFiles.IsChecked = Properties.Settings.Default.ExportGedcomFiles;
            
            initializing = false;
        }

        private void GedcomVersionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(initializing)
                return;

            // Each index sets at most one flag, and index 0 clears both.
            Properties.Settings.Default.UseGedcom551 = (GedcomVersionSelection.SelectedIndex == 1);
            Properties.Settings.Default.UseGedcom56 = (GedcomVersionSelection.SelectedIndex == 2);
            Properties.Settings.Default.Save();

            // Changing the version overwrites any encoding picked earlier, though the user can
            // still change it afterward.
            if (Properties.Settings.Default.UseGedcom551 || Properties.Settings.Default.UseGedcom56)
                EncodingOptions.SelectedIndex = 0;
            else
                EncodingOptions.SelectedIndex = 1;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            string[] filenames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save,
                FileDialog.FileType.Gedcom,
                MyFamilyTreeLocalization.Properties.Resources.Dialogs_Export,
                string.Empty);
                
            // Only the first returned name is used; a cancelled or empty result keeps the previous
            // path.
            string filename = (filenames != null ? filenames[0] : null);
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            _filenameExport = filename;
            FileName.Text = filename;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_filenameExport))
            {
                return;
            }

            // FileManager.ExportGedcom copies the media files beside the GEDCOM file when this
            // setting is on.
            Properties.Settings.Default.ExportGedcomFiles = ExportFiles.IsChecked == true;
            Properties.Settings.Default.Save();

            // The values are the character set names GedcomExport.Export knows and writes to the
            // CHAR line. Any index other than 0 or 2, including -1 for no selection, exports as
            // UTF-8.
            string exportCodePage;
            switch (EncodingOptions.SelectedIndex)
            {
                case 0:
                    exportCodePage = "ASCII";
                    break;
                case 2:
                    exportCodePage = "UNICODE";
                    break;
                default:
                    exportCodePage = "UTF-8";
                    break;
            }

            FileManager.ExportGedcom(_filenameExport, exportCodePage);

            // Save and Cancel end the same way, leaving the dialog and clearing the displayed
            // path.
            ApplicationViewManager.Instance.ShowDiagramView();
            Reset();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.ShowDiagramView();
            Reset();
        }

        private void Reset()
        {
            FileName.Text = string.Empty;
        }
    }
}

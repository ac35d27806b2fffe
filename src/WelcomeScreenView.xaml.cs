/*
 * Code-behind for the welcome screen: each button handler hands off to a shared manager
 * (FileManager, ApplicationViewManager, RecentFilesManager, UpdateManager, FoldersManager) or
 * opens a fixed web page. Opening a recent file first checks that the file still exists; if it
 * does not, the user is told and the entry is dropped from the recent list. The file also defines
 * SettingBindingExtension, a Binding whose source is the application's default settings object in
 * two-way mode, so markup can bind controls directly to stored settings.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for WelcomeScreenView.xaml
    /// </summary>
    public sealed partial class WelcomeScreenView : UserControl
    {
        public WelcomeScreenView()
        {
            InitializeComponent();
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            FileManager.New();
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            FileManager.OpenFamily();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // No import is done here; setting CurrentView hands control to the GEDCOM import view.
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.ImportGedcom;
        }

        private void TelvozoButton_Click(object sender, RoutedEventArgs e)
        {
            InternetHelper.SearchWeb("https://www.Telvozo.com");
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InternetHelper.SearchWeb("https://www.Telvozo.com/Telvozo-help.html");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Temporary data is cleared first, then the window hosting this control is closed.
            FoldersManager.CleanUpTemporaryData();
            Window.GetWindow(this).Close();
        }

        private void OpenRecentFile_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is cast directly, so this handler expects the click to come from a
            // Button whose CommandParameter holds the file path; the event is marked handled so it
            // does not bubble further.
            Button button = (Button)e.OriginalSource;
            string filename = button.CommandParameter as string;
            e.Handled = true;

            if (File.Exists(filename))
            {
                FileManager.OpenFile(filename);
            }
            else
            {
                MessageBox.WPFMessageBox.Show(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_TheFileHasBeenDeletedOrMoved,
                        Path.GetFileName(filename)),
                    Telvozo.MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_ProblemWithShortcut,
                    MessageBoxButton.OK,
                    MessageBoxImage.None);

                // The stale entry is removed so the broken shortcut is not offered again.
                RecentFilesManager.Instance.RemoveRecentFile(filename, true);
            }
        }

        private void Updates_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UpdateManager.ManualCheckForUpdates();
        }
    }

    public class SettingBindingExtension : System.Windows.Data.Binding
    {
        public SettingBindingExtension()
        {
            Initialize();
        }

        public SettingBindingExtension(string path)
            : base(path)
        {
            Initialize();
        }
             
        private void Initialize()
        {
            this.Source = Telvozo.MyFamilyTree.Properties.Settings.Default;
            this.Mode = BindingMode.TwoWay;
        }
    }
}

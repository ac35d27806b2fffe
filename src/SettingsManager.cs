/*
 * Prepares per-user settings at startup. LoadUserSettings first deletes a user config file that
 * cannot be read. It then resets the application and localization settings if Control is held, or
 * upgrades them when the UpdateSettings flag is set. Both paths clear that flag and prune old
 * version folders. SettingsOnFirstRun asks once whether update checks are allowed.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
    sealed class SettingsManager
    {
        public static void LoadUserSettings()
        {
            // Runs first so that the settings read below come from a loadable file.
            CheckCorruptUserSettingsFile();

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                ResetUserSettings();
            }
            else if (Properties.Settings.Default.UpdateSettings)
            {
                UpgradeUserSettings();
            }
        }

        public static void SettingsOnFirstRun()
        {
            if (Properties.Settings.Default.FirstRun)
            {
                var mr = MessageBox.WPFMessageBox.Show(Application.Current.MainWindow, MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_SoftwareUpdatePermissionMessage, MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_SoftwareUpdate, MessageBoxButton.YesNo, MessageBoxImage.None);
                // FirstRun is cleared whatever the answer, so the prompt appears only once. Any
                // answer other than Yes turns update checks off.
                Properties.Settings.Default.FirstRun = false;
                Properties.Settings.Default.UpdateCheckEnabled = (mr == MessageBoxResult.Yes);
                Properties.Settings.Default.Save();
            }
        }

        private static void CheckCorruptUserSettingsFile()
        {
            try
            {
                // Opening the configuration only serves as a probe. The exception names the
                // unreadable file, which is then deleted.
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException ex)
            {
                string filename = ex.Filename;
                FoldersManager.TryDeleteFile(filename);
                CleanUpSettingsFolder();
            }
        }

        private static void ResetUserSettings()
        {
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.Save();
            MyFamilyTreeLocalization.Properties.Settings.Default.Reset();
            MyFamilyTreeLocalization.Properties.Settings.Default.Save();
            // Cleared after the reset so that the next start does not run an upgrade.
            Properties.Settings.Default.UpdateSettings = false;
            Properties.Settings.Default.Save();
            CleanUpSettingsFolder();
        }

        public static void UpgradeUserSettings()
        {
            // Both settings groups are upgraded and saved before the flag is cleared.
            Properties.Settings.Default.Upgrade();
            Properties.Settings.Default.Save();
            MyFamilyTreeLocalization.Properties.Settings.Default.Upgrade();
            MyFamilyTreeLocalization.Properties.Settings.Default.Save();
            Properties.Settings.Default.UpdateSettings = false;
            Properties.Settings.Default.Save();
            CleanUpSettingsFolder();
            Logger.ClearLog();
        }

        public static void CleanUpSettingsFolder()
        {
            var settingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            settingsFolder = Path.Combine(settingsFolder, "Telvozo");

            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            var versionString = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

            var subdirs = Directory.GetDirectories(settingsFolder, "*");
            foreach (var d in subdirs)
            {
                var dirsToRemove = Directory.GetDirectories(d, "MyFamilyTree.exe_*")
                    .Where(dir => !dir.Contains(versionString))
                    .Where(dir => dir.Contains(@"Telvozo\MyFamilyTree"));
                foreach (var dir in dirsToRemove)
                {
                    FoldersManager.TryDeleteDirectory(dir, true);
                }

                // A scanned folder with no subdirectories left is deleted together with any files
                // in it.
                if (Directory.GetDirectories(d, "*").Count() == 0)
                {
                    FoldersManager.TryDeleteDirectory(d, true);
                }
            }
        }
    }
}

/*
 * Code-behind for an about panel: its click and mouse handlers switch back to the diagram view,
 * start a manual update check or open web pages, and its static read-only properties build the
 * display strings for version, bitness, language pack, operating system, .NET and licensee. Each
 * property getter queries UpdateManager, LocalizationManager, OSInfo or DotNetInfo when it is
 * read, so nothing is cached and repeated reads reflect current state.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class AboutDialog : UserControl
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing hides nothing itself; it asks the shared view manager to switch the main
            // area back to the diagram view.
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        private void Updates_MouseDown(object sender, RoutedEventArgs e)
        {
            UpdateManager.ManualCheckForUpdates();
        }

        private void LanguageUpdates_MouseDown(object sender, RoutedEventArgs e)
        {
            // Both the program-update and language-update links call the same manual check.
            UpdateManager.ManualCheckForUpdates();
        }

        private void Homepage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InternetHelper.SearchWeb("http://www.MyFamilyTree.dk");
        }

        private void EULA_MouseDown(object sender, RoutedEventArgs e)
        {
            InternetHelper.SearchWeb("http://www.MyFamilyTree.dk/Licence.htm");
        }

        private void Credits_MouseDown(object sender, RoutedEventArgs e)
        {
            InternetHelper.SearchWeb("http://www.MyFamilyTree.dk/Credits.htm");
        }

        public static string ApplicationVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;

                return string.Format(CultureInfo.CurrentCulture, "{0}: {1}.{2}.{3}.{4} {5}",
                    Telvozo.MyFamilyTreeLocalization.Properties.Resources.About_Version,
                    version.Major,
                    version.Minor,
                    version.Build,
                    version.Revision,
                    UpdateManager.ProgramUpdateDescription);
            }
        }

        public static string Bitness
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;

                // Is64BitProcess reports the running process, so a 32-bit process on 64-bit
                // Windows shows "(x86)".
                return string.Format(CultureInfo.CurrentCulture, "({0})",
                    System.Environment.Is64BitProcess ? "64-bit" : "x86");
            }
        }

        public static string LanguageVersion
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
                    Telvozo.MyFamilyTreeLocalization.Properties.Resources.LanguagePackIdentifier,
                    UpdateManager.LanguageUpdateDescription);
            }
        }

        public static Visibility LanguagePackInstalled
        {
            get
            {
                // Only the da-DK and en-GB UI cultures collapse the language-pack line; every
                // other IETF tag makes it visible.
                if (LocalizationManager.CurrentUICulture.IetfLanguageTag != "da-DK" && LocalizationManager.CurrentUICulture.IetfLanguageTag != "en-GB")
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        public static string OSVersion
        {
            get
            {
                // Right-to-left layouts move the OS name to the end and put the service pack
                // before the bit count; any Bits value other than 64 is shown as "32".
                if (LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft)
                {
                    return string.Format(CultureInfo.CurrentCulture, "({2} {1}bit) (Version {3}.{4}.{5} {0})", OSInfo.Name, OSInfo.Bits == 64 ? "64" : "32", OSInfo.ServicePack, OSInfo.MajorVersion, OSInfo.MinorVersion, OSInfo.BuildVersion); ;
                }
                else
                {
                    return string.Format(CultureInfo.CurrentCulture, "{0} ({1}bit {2}) (Version {3}.{4}.{5})", OSInfo.Name, OSInfo.Bits == 64 ? "64" : "32", OSInfo.ServicePack, OSInfo.MajorVersion, OSInfo.MinorVersion, OSInfo.BuildVersion);
                }
            }
        }

        public static string DotNetVersion
        {
            get
            {
                return DotNetInfo.Version;
            }
        }

        public static string LicensedTo
        {
            get
            {
                // The name shown is the current Windows account name from Environment.UserName,
                // prefixed by the localized label.
                return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.About_LicencedTo, Environment.UserName);
            }
        }

        public static string LatestApplicationVersion
        {
            get
            {
                // Returns the same update description that ends the ApplicationVersion string.
                return UpdateManager.ProgramUpdateDescription;
            }
        }
    }
}

/*
 * Looks for newer program or language-pack releases and, when the running build is older, stores a
 * localized notice in one of two description properties. Each public entry first consults its
 * Should… gate. The automatic checks also require the UpdateCheckEnabled setting and at least
 * UpdateFrequency days since a per-check time stamp in Settings.Default. They then download plain
 * text from a fixed address and compare it with the running assembly version or the installed pack
 * number. No connection, a failed download or unparsable text ends the check quietly.
 * ManualCheckForUpdates instead builds a page text from the version, the install bitness and the
 * language pack, and hands it to InternetHelper.SearchWeb.
 */
using System;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;
using System.Reflection;
using Telvozo.MyFamilyTree.Properties;
using Telvozo.MyFamilyTreeLocalization;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    static partial class UpdateManager
    {
        private const int UpdateFrequency = 4; // Check for updates every 4 days
        /// <summary>
        /// Days that must pass since the stored last-check time before a completed download
        /// rewrites it. With UpdateFrequency at 4, a check on day 5 leaves the time stamp alone, so
        /// calls on days 5 and 6 may check again until day 7 resets it.
        /// </summary>
        private const int UpdateLength = 7;

        /// <summary>
        /// Empty or null means no pending notice. A non-empty value stops CheckForProgramUpdate
        /// from downloading again.
        /// </summary>
        public static string ProgramUpdateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Holds the language-pack notice. Once it is non-empty, CheckForLanguageUpdate skips its
        /// download, and that method never sets it back to empty.
        /// </summary>
        public static string LanguageUpdateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckForProgramUpdate()
        {
            if (!ShouldCheckForProgramUpdate()){
                return;
            }

            // Any exception in the comparisons below, such as a non-digit first character or empty
            // downloaded text, is swallowed by the empty catch and leaves the description
            // untouched.
            try
            {
                if (CanCheckForUpdates() && string.IsNullOrEmpty(ProgramUpdateDescription))
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    // Dotted four-part text, so the running version can be rebuilt as a Version
                    // and compared with the downloaded one.
                    string versionNumber = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

                    if (!InternetHelper.CheckInternet())
                    {
                        return;
                    }

                    string AvailableVersion;

                    try
                    {
                        using (var client = new TimeoutWebClient())
                        {
                            client.Encoding = Encoding.UTF8;
                            AvailableVersion = client.DownloadString("http://updates.example/Downloads/Version.txt").Trim();
                        }
                    }
                    catch
                    {
                        return;
                    }

                    DateDifference daysSinceLastUpdate = new DateDifference(Settings.Default.LastCheckedForUpdate, DateTime.Now);
                    if (daysSinceLastUpdate.Days >= UpdateLength)
                    {
                        Settings.Default.LastCheckedForUpdate = DateTime.Now;
                        Settings.Default.Save();
                    }

                    // Only the first character of the downloaded text is read as the major number.
                    // For "3.2.1" that is 3, which is compared with the running major.
                    if (version.Major > Int32.Parse(AvailableVersion[0].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
                    {
                        // current version is too recent
                        return;
                    }
                    else if (version.Major < Int32.Parse(AvailableVersion[0].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
                    {
                        // you need an update
                        ProgramUpdateDescription = String.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.About_UpdateAvailable, AvailableVersion);
                        return;
                    }
                    else
                    {
                        // Parses the downloaded text as a full version and compares it with the
                        // running version. Text that is not a valid version makes the parse throw,
                        // and the outer catch leaves the description as it was.
                        Version Major = new Version(AvailableVersion);
                        if (Major > new Version(versionNumber))
                        {
                            // you need an update
                            ProgramUpdateDescription = String.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.About_UpdateAvailable, AvailableVersion);
                            return;
                        }
                    }
                }

                // Reached when the check was skipped or found no newer version, and the
                // description becomes empty.
                ProgramUpdateDescription = string.Empty;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckForLanguageUpdate()
        {
            if (!ShouldCheckForLanguageUpdate())
            {
                return;
            }

            try
            {
                if (CanCheckForLanguageUpdates() && string.IsNullOrEmpty(LanguageUpdateDescription))
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    // Takes the first space-separated token of the pack identifier and removes
                    // every "v" from it. An identifier "v12 French" gives "12".
                    string languageVersionNumber = MyFamilyTreeLocalization.Properties.Resources.LanguagePackIdentifier.Split(' ').First().Replace("v", string.Empty);

                    if (!InternetHelper.CheckInternet())
                    {
                        return;
                    }

                    string AvailableVersion;

                    try
                    {
                        using (var client = new TimeoutWebClient())
                        {
                            client.Encoding = Encoding.UTF8;
                            AvailableVersion = client.DownloadString("http://updates.example/Downloads/LanguagePack.txt").Trim();
                        }
                    }
                    catch
                    {
                        return;
                    }

                    DateDifference daysSinceLastUpdate = new DateDifference(Settings.Default.LastCheckedForLanguageUpdate, DateTime.Now);
                    if (daysSinceLastUpdate.Days >= UpdateLength)
                    {
                        Settings.Default.LastCheckedForLanguageUpdate = DateTime.Now;
                        Settings.Default.Save();
                    }

                    // There is no return here, so the second comparison below still runs and may
                    // set the same notice again.
                    if (version.Major > Int32.Parse(AvailableVersion[0].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
                    {
                        // you need an update
                        LanguageUpdateDescription = String.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.About_UpdateAvailable, AvailableVersion);
                    }

                    // Removes every occurrence of a dot followed by the running minor number
                    // before parsing. With minor 2, "12.2" becomes 12, which is then compared with
                    // the installed pack number.
                    int Major = Int32.Parse(AvailableVersion.Replace("." + version.Minor, string.Empty), CultureInfo.InvariantCulture);
                    if (Major > Int32.Parse(languageVersionNumber, CultureInfo.InvariantCulture))
                    {
                        // you need an update
                        LanguageUpdateDescription = String.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.About_UpdateAvailable, AvailableVersion);
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CanCheckForUpdates()
        {
            // Both the enabled flag and the interval must pass. A check made exactly 4 days after
            // the stored time is allowed, but one after 3 days is not.
            if (!Settings.Default.UpdateCheckEnabled)
            {
                return false;
            }

            DateDifference daysSinceLastUpdate = new DateDifference(Settings.Default.LastCheckedForUpdate, DateTime.Now);
            if (daysSinceLastUpdate.Days < UpdateFrequency)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CanCheckForLanguageUpdates()
        {
            // Same rule as CanCheckForUpdates, but measured from the language-pack time stamp, so
            // the two checks keep separate intervals.
            if (!Settings.Default.UpdateCheckEnabled)
            {
                return false;
            }

            DateDifference daysSinceLastUpdate = new DateDifference(Settings.Default.LastCheckedForLanguageUpdate, DateTime.Now);
            if (daysSinceLastUpdate.Days < UpdateFrequency)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ManualCheckForUpdates()
        {
            if (!ShouldCheckForManualUpdate())
            {
                return;
            }

            // Fills the resource format with the first token of the pack identifier, keeping its
            // "v" prefix.
            string LanguageUpdateURL = String.Format(CultureInfo.InvariantCulture, MyFamilyTreeLocalization.Properties.Resources.About_UpdateLanguagePackAvailable, MyFamilyTreeLocalization.Properties.Resources.LanguagePackIdentifier.Split(' ').First());

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            string versionNumber = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

            // For an fr-FR interface the language-pack part is left out of the page text.
            if (MyFamilyTreeLocalization.LocalizationManager.CurrentUICulture.IetfLanguageTag == "fr-FR")
            {
                LanguageUpdateURL = string.Empty;
            }
            else if (MyFamilyTreeLocalization.LocalizationManager.CurrentUICulture.IetfLanguageTag == "fr-FR")
            {
                LanguageUpdateURL = string.Empty;
            }

            bool Is64BitInstall = false;
            // A 64-bit system counts as a 64-bit install only when the assembly's directory is not
            // inside the x86 Program Files folder.
            if (OSInfo.Bits == 64)
            {
                string InstallPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                if (InstallPath != null && !InstallPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)))
                {
                    Is64BitInstall = true;
                }
            }

            // The page text gets, in order, the 64-bit marker ("1" on a 64-bit install), the
            // dotted four-part version and the language-pack part.
            InternetHelper.SearchWeb(String.Format(CultureInfo.InvariantCulture, MyFamilyTreeLocalization.Properties.Resources.About_InfosAv, Is64BitInstall ? "1" : string.Empty, versionNumber, LanguageUpdateURL));
        }
    }
}

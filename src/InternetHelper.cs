using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Telvozo.MyFamilyTreeLocalization.Properties;
using Message = MessageBox.WPFMessageBox;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Provides static method to search terms in the web.
    /// </summary>
    public static class InternetHelper
    {
        /// <summary>
        /// Checks if there is any internet connection available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckInternet()
        {
            ConnectionState description = default(ConnectionState);

            // Only the returned value is used; the state filled into the description is ignored.
            return NativeMethods.InternetGetConnectedState(ref description, 0);
        }

        /// <summary>
        /// Executes default internet browser to open a web page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SearchWeb(string webLink)
        {
            // Exit if webLink is null or empty.
            if (string.IsNullOrEmpty(webLink) == false)
            {
                // Only the text prefix is checked, so a link starting with "www" or "ftp" also
                // passes and is handed to the shell as is.
                if (IsValidLink(webLink) == true)
                {
                    ProcessHelper.StartProcess(webLink);
                }
                else
                {
                    Message.Show(Resources.WebSearcher_InvalidURL, Resources.Dialogs_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Null or empty links fall through with no message and nothing opened.
                return;
            }
        }

        /// <summary>
        /// Executes internet browser to open a Google Maps web page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SearchMap(string location)
        {
            // Open the main page if location is null or white space.
            if (string.IsNullOrWhiteSpace(location) == false)
            {
                // The location is escaped so spaces, commas and ampersands survive in the query,
                // e.g. "Rome, Italy" becomes "Rome%2C%20Italy".
                ProcessHelper.StartProcess("http://maps.google.com/maps?saddr=" + Uri.EscapeDataString(location));
                return;
            }
            // Reached only for null, empty or white-space locations.
            ProcessHelper.StartProcess("http://maps.google.com");
        }

        /// <summary>
        /// Validates if string is a valid web link.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidLink(string link)
        {
            // Comparison ignores case, so "HTTP" and "Www" are accepted; a null link would throw
            // here.
            return link.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
                link.StartsWith("www", StringComparison.OrdinalIgnoreCase) ||
                link.StartsWith("ftp", StringComparison.OrdinalIgnoreCase);
        }
    }
}

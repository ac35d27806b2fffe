using System;
using System.Net;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    static partial class UpdateManager
    {
        /// <summary>
        /// The automatic program check runs only while update checks are switched on.
        /// </summary>
        private static bool ShouldCheckForProgramUpdate()
        {
            return Settings.Default.UpdateCheckEnabled;
        }

        /// <summary>
        /// The automatic language pack check runs only while update checks are switched on.
        /// </summary>
        private static bool ShouldCheckForLanguageUpdate()
        {
            return Settings.Default.UpdateCheckEnabled;
        }

        /// <summary>
        /// The download page is opened only when there is a connection to open it with.
        /// </summary>
        private static bool ShouldCheckForManualUpdate()
        {
            return InternetHelper.CheckInternet();
        }
    }

    /// <summary>
    /// A web client whose requests give up after a fixed time, so a slow server does not hold the
    /// program.
    /// </summary>
    internal sealed class TimeoutWebClient : WebClient
    {
        private const int Timeout = 10000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }
    }
}

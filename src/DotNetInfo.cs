using System;
using System.Linq;
using Telvozo.MyFamilyTreeLocalization;
using Microsoft.Win32;

namespace Telvozo.MyFamilyTree
{
    public static class DotNetInfo
    {
        private const string ComponentsKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4";
        private const string Net4Full = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client";
        private const string Net4Client = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        public static string Version
        {
            get
            {
                string format = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42012);
                string version = string.Empty;
                string sp = string.Empty;

                // Right-to-left cultures use their own format string so the parts read in the
                // right order. The culture is asked directly, as CurrentUIFlowDirection does, so
                // writing the log needs no WPF type.
                if (LocalizationManager.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    format = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42088);
                }

                // The first installation found is used; if neither is found, version stays empty.
                if (HasKeys(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42160)))
                {
                    // GetValue returns null when the key is missing, and then ToString throws
                    // NullReferenceException.
                    version = Registry.GetValue(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42306), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42452), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42470)).ToString();
                    sp = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42484);
                }
                else if (HasKeys(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42504)))
                {
                    version = Registry.GetValue(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42646), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42788), ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42806)).ToString();
                    sp = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42820);
                }

                // A version equal to this value yields an empty result instead of formatted text.
                if (version == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42836))
                {
                    return string.Empty;
                }

                // Takes the first three characters as the short version, e.g. "4.0.30319" gives
                // "4.0"; a version shorter than three characters throws
                // ArgumentOutOfRangeException.
                var spText = string.Format(LocalizationManager.CurrentUICulture, format, version.ToString().Substring(0, 3), sp, version);
                return spText;
            }
        }

        private static bool HasKeys(string netVersion)
        {
            // OpenSubKey returns null when the key is absent, which gives false below. An empty name
            // would open HKEY_LOCAL_MACHINE itself, whose sub-keys an ordinary user may not read, so
            // it finds no installation either.
            string componentsKeyName = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42850);
            RegistryKey componentsKey = componentsKeyName.Length == 0 ? null : Registry.LocalMachine.OpenSubKey(componentsKeyName);

            if (componentsKey != null)
            {
                var instCompKeyNames = componentsKey.GetSubKeyNames();
                // key.Name is the full registry path, so netVersion must be a full path to match.
                var versionKeys = instCompKeyNames.Select(instComp => componentsKey.OpenSubKey(instComp)).Where(key => key != null).Select(key => new { key, version = key.Name }).Where(keyVersion => keyVersion.version == netVersion).Select(keyVersion => keyVersion.key.GetSubKeyNames());
                return versionKeys.Count() > 0;
            }

            return false;
        }
    }
}

/*
 * Keeps a diagnostic log that is stored encrypted under the local application-data folder.
 * LogInformation and LogException build an entry holding the time, the build, the UI culture, the
 * .NET version, OS details and the user name. They merge it with the decrypted earlier log,
 * re-encrypt the whole text into a shared static field, and pass it to SaveLog. SaveLog writes
 * that field to disk only when the EnableLogging setting is on, and ClearLog deletes a log file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Telvozo.MyFamilyTree
{
    public sealed class Logger
    {
        private Logger()
        {
        }
        
        /// <summary>
        /// Writes the full encrypted text held in _logstring with append turned off, so each save
        /// replaces the file instead of adding to it. When EnableLogging is off, nothing is
        /// written, but LogInformation has still updated _logstring.
        /// </summary>
        public static void SaveLog()
        {
			if (Properties.Settings.Default.EnableLogging)
			{
				string path = null;
				TextWriter writer;
				path = FoldersManager.GetLocalApplicationDataPath(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46068));
				writer = new StreamWriter(path, false);
				writer.Write(_logstring);
				writer.Close();
			}
        }

        public static void ClearLog()
		{
			FoldersManager.TryDeleteFile(FoldersManager.GetLocalApplicationDataPath(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46086)));
		}

        /// <summary>
        /// Passes the exception's full ToString text, including its stack trace, to LogInformation,
        /// so it gets the same environment details and encryption as any other entry.
        /// </summary>
        public static void LogException(Exception exception)
        {
            LogInformation(String.Format(CultureInfo.GetCultureInfo(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46104)),
                ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46118), exception.ToString()));
        }

        public static void LogInformation(string information)
        {
			string currentDateTime = null;
			string currentCulture = null;
			string dotnetVersion = null;
			string logString = null;
			string path = null;
			string message = null;
			TextReader logReader = null;
			string encryptedLogString = null;

			// Get OS information
			String osInformation = String.Format(CultureInfo.InvariantCulture,
				ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46128), OSInfo.Name,
				OSInfo.Bits == 64 ? ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46210) : ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46202),
				OSInfo.ServicePack, OSInfo.MajorVersion,
				OSInfo.MinorVersion, OSInfo.BuildVersion);

			// Get .Net runtime version
			dotnetVersion = DotNetInfo.Version;

			currentDateTime = String.Format(CultureInfo.GetCultureInfo(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46218)),
				ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46232), DateTime.Now);

			// Get current culture
			currentCulture = CultureInfo.CurrentUICulture.Name;

			// Get log string
			logString = String.Format(CultureInfo.InvariantCulture,
				ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46242), currentDateTime, ApplicationBuild, currentCulture, dotnetVersion, osInformation, Environment.UserName, information);

			// Decrypt previous log
			path = FoldersManager.GetLocalApplicationDataPath(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46332));

			message = string.Empty;

			// With no existing file the message stays empty, which triggers the header below. An
			// existing file is read and decrypted in full so the new entry can be appended to the
			// plain text.
			if (File.Exists(path))
			{
				logReader = new StreamReader(path, false);
				encryptedLogString = logReader.ReadToEnd();
				logReader.Close();
				message = StringEncryption.Decrypt(encryptedLogString);
			}

			// Only a new or empty log gets the leading text before its first entry.
			if (message.Length == 0)
			{
				message = message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46350);
			}

			message = message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46394) + logString;

			// The whole accumulated log is encrypted as one string, so the work of each call grows
			// with the size of the log.
			_logstring = StringEncryption.Encrypt(message);

			SaveLog();
        }

        public static string LogFileName
        {
			get
			{
				return ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(45968);
            }
        }

        private static string ApplicationBuild
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // Combines the assembly's four version parts with one of two labels, chosen by
                // whether the current process is 64-bit.
                return String.Format(CultureInfo.InvariantCulture, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(45986),
                    ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46038), version.Major,
                    version.Minor, version.Build, version.Revision,
                    Environment.Is64BitProcess ? ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46060) : ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(46052));
            }
        }

        public static Logger Instance
        {
            get
            {
                // The instance is created on first access, and because the constructor is private,
                // this property is the only way to obtain one.
                if (_instance == null)
                {
					_instance = new Logger();
                }
                return _instance;
            }
        }

		private const string DefaultLogFileName = "log.log";
        private static Logger _instance;
		private static string _logstring;
	}
}

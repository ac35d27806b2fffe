using System;
using System.Diagnostics;
using System.IO;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// It helps to start processes
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>Starts a process. Get the default program and launches it</summary>
        /// <param name="processPath">Path of the process</param>
        public static void StartProcess(string processPath)
        {
            try
            {
                // if there's something to launch
                if (!string.IsNullOrWhiteSpace(processPath))
                {
                    // A blank or whitespace path does nothing; otherwise the shell opens it with
                    // its associated program.
                    Process.Start(processPath);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }


        /// <summary>
        /// Launch a Windows process
        /// </summary>
        /// <param name="executableName">Executable name or director path of the process</param>
        public static void StartWindowsProcess(string executableName)
        {
            try
            {
                // Search the executable before launch it
                string binPath = Environment.GetEnvironmentVariable("windir");

                // Check in system32
                string fqn = Path.Combine(Path.Combine(binPath, "system32"), executableName);
                // system32 is tried first, then SysWOW64; a bare name is passed on only when
                // neither holds the file.
                if (!File.Exists(fqn))
                {
                    fqn = null;
                }

                if (fqn == null)
                {
                    fqn = Path.Combine(Path.Combine(binPath, "SysWOW64"), executableName);
                    if (!File.Exists(fqn))
                    {
                        fqn = null;
                    }
                }

                // Not found, let the system resolve it
                if (fqn == null)
                {
                    fqn = executableName;
                }

                // On Windows 8 wab.exe is started from the Windows "system" folder, and this
                // replaces any path found above.
                if (executableName == "wab.exe" && OSInfo.RunningOnWin8)
                {
                    fqn = Path.Combine(Path.Combine(binPath, "system"), executableName);
                }

                // Failures, including a name the shell cannot resolve, are logged and never
                // rethrown.
                Process.Start(fqn);
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>Starts a process. Get the default program and launches it</summary>
        /// <param name="processPath">Path of the process</param>
        /// <param name="parameters">Extra parameters to include in the opening process's string</param>
        public static void StartProcess(string processPath, string parameters)
        {
            try
            {
                // if there's something to launch
                if (!string.IsNullOrWhiteSpace(processPath))
                {
                    Process.Start(processPath, parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}

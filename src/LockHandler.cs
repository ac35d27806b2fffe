/*
 * Holds one file open for writing while still letting other readers in, and tests whether a file
 * can be opened exclusively. LockFile keeps its stream in one static field, which UnlockFile
 * disposes.
 */
using System;
using System.IO;

namespace Telvozo.MyFamilyTree
{
    public static class LockHandler
    {
        static FileStream currentFile;

        public static void LockFile(String fileName)
        {
            if (File.Exists(fileName))
                currentFile = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
        }

        public static Boolean IsLocked(String fileName)
        {
            if (!File.Exists(fileName))
                return false;

            try
            {
                // Asking for no sharing fails while any other handle is open, including the one
                // LockFile holds, and every exception is reported as locked.
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    fs.Dispose();
                    return false;
                }
            }
            catch
            {
                return true;
            }
        }

        public static void UnlockFile()
        {
            if (currentFile != null)
                currentFile.Dispose();
        }

        public static void ReleaseReadOnly(String fileName)
        {
            try
            {
                // Setting Normal drops read-only and all other attributes; any failure is ignored.
                if (File.Exists(fileName))
                    File.SetAttributes(fileName, FileAttributes.Normal);
            }
            catch
            {
            }
        }
    }
}

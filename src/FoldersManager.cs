using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Telvozo.MyFamilyTreeLocalization;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Provides methods for maintenance of folders in applicaiton space.
    /// 提供维护程序空间中文件夹的方法。
    /// </summary>
    public sealed class FoldersManager
    {
        // Represents the main application data 
        // folder.
        // 表示主应用程序数据文件夹。
        private const string ApplicationFolderName = "My Family Tree";

        // Represents the folder that stores helper
        // files and deleted files and folders.
        // 代表文件夹存储帮助文件以及已删除的文件和文件夹。
        private const string ViewingFolderName = "Temp";

        // Represents the folder that stores map
        // cached files.
        // 表示存储地图缓存文件的文件夹。
        private const string MapCacheFolderName = "MapCache";

        // Represents the folder that stores recovery
        // informations.
        // 表示存储恢复信息的文件夹。
        private const string RecoveryFolderName = "Recovery";

        // Represents the singleton instance of this
        // class.
        // 表示此类的单例对象。
        private static FoldersManager _instance;

        // Represents the name of the temporary data
        // folder.
        // 表示临时数据文件夹的名称。
        private string _temporaryDataFolderName;

        // Represents the path of the temporary data
        // folder.
        // 表示临时数据文件夹的路径。
        private string _temporaryDataFolderPath;

        // Represents an event that fires when the
        // temporary data folder has been cleared.
        // 表示当临时数据文件夹已被清除时触发的事件。
        private static event EventHandler<EventArgs> _temporaryFolderCleared;

        // Represents the character set of invalid
        // file name characters.
        // 表示无效文件名字符的字符集。
        private static char[] _invalidFileNameCharacters;

        /// <summary>
        /// Gets the single instance of this class.
        /// 获取此类的单一实例。
        /// </summary>
        public static FoldersManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The instance is assigned before the folders are created, so the static
                    // helpers called below can already reach it; none of this is guarded against
                    // concurrent first calls.
                    _instance = new FoldersManager();
                    CreateApplicationDirectory();
                    // Each run gets a new, GUID-based temporary folder name, so separate sessions
                    // do not share temporary data.
                    _instance._temporaryDataFolderName = GuidEncoder.Encode(Guid.NewGuid());
                    CreateViewingDirectory();
                }

                return _instance;
            }
        }
        /// <summary>
        /// Gets or sets the handler that is invoked when
        /// the temporary data folder is being cleared.
        /// 获取或设置清除临时数据文件夹时调用的处理程序。
        /// </summary>
        public static EventHandler<EventArgs> TemporaryDataFolderClearedEvent
        {
            get { return FoldersManager._temporaryFolderCleared; }
            set { FoldersManager._temporaryFolderCleared = value; }
        }
        /// <summary>
        /// Gets the folder path where temporary files
        /// are stored.
        /// 获取临时文件存储的文件夹路径。
        /// </summary>
        public string TemporaryDataFolderPath
        {
            get
            {
                // The path is computed once and cached, but the folder itself is never created
                // here.
                return _temporaryDataFolderPath ?? (_temporaryDataFolderPath = GetLocalApplicationDataPath(_temporaryDataFolderName));
            }
        }
        /// <summary>
        /// Gets the folder path where viewing files are
        /// stored.
        /// 获取查看文件所存储的文件夹路径。
        /// </summary>
        public static string ViewingFolderPath
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                path = Path.Combine(path, FoldersManager.ApplicationFolderName);
                path = Path.Combine(path, FoldersManager.ViewingFolderName);

                // The folder is recreated on every read if missing; creation errors are swallowed
                // so callers always get a path, though it may not exist.
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                    }
                }

                return path;
            }
        }

        #region Methods

        // Gets the local application data path based
        // on the specified file name.
        // 获取基于指定文件名的本地应用程序数据路径。
        public static string GetLocalApplicationDataPath(string fileName)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = Path.Combine(path, FoldersManager.ApplicationFolderName);
            path = Path.Combine(path, fileName);

            return path;
        }

        // Creates a new folder in the specified location
        // and with the specified name.
        // 在指定位置创建具有指定名称的新文件夹。
        public static DirectoryInfo CreateNewFolder(string folderPath, string folderName)
        {
            string tempFolder = Path.Combine(folderPath, folderName);

            if (!Directory.Exists(tempFolder))
            {
                // CreateDirectory also creates any missing parent folders in folderPath.
                return Directory.CreateDirectory(tempFolder);
            }

            int i = 1;
            while (true)
            {
                // Suffixes are probed from "(1)" upward, so with "Tree" and "Tree(1)" present the
                // new folder is "Tree(2)"; an existing plain name is checked only once before
                // probing.
                if (!Directory.Exists(tempFolder + "(" + i + ")"))
                    break;
                i++;
            }

            tempFolder = tempFolder + "(" + i + ")";

            return Directory.CreateDirectory(tempFolder);
        }
        // Creates, next to a report file, the folder for
        // the report's images, named after the report file.
        public static string CreateReportImageFolder(string reportFileName)
        {
            string fullName = Path.GetFullPath(reportFileName);

            return Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(fullName), Path.GetFileNameWithoutExtension(fullName))).FullName;
        }
        // Gets the file size of the specified folder
        // name.
        // 获取指定文件夹名称的文件大小。
        public static string GetFolderSizeWithUnits(string folderName, bool allDirectories = false)
        {
            if (!Directory.Exists(folderName))
            {
                return "0 " + Resources.Byte;
            }

            // Only the top level is summed unless allDirectories is true; an empty folder reports
            // 0 in the same format as a missing one.
            string[] filePaths = Directory.GetFiles
                (
                    folderName,
                    "*",
                    allDirectories
                          ? SearchOption.AllDirectories
                          : SearchOption.TopDirectoryOnly
                );

            double folderSize = filePaths
                .Select(file => new
                {
                    file,
                    info = new FileInfo(file)
                }).Sum(t => t.info.Length);

            return ConvertBytesToUnit(folderSize);
        }
        // Gets the file size of the specified file
        // path.
        // 获取指定文件路径的文件大小。
        public static string GetFileSize(string fileName)
        {
            if (File.Exists(fileName))
            {
                double fileLength = new FileInfo(fileName).Length;
                return ConvertBytesToUnit(fileLength);
            }

            return "0 " + Resources.Byte;
        }
        // Converes the file size from its byte value
        // to an appropiate unit format.
        // 将文件大小从其字节值转换为适当的单位格式。
        internal static string ConvertBytesToUnit(double size)
        {
            string unit = Resources.Byte;
            // Each step divides by 1024 only when strictly above 1024, so exactly 1024 bytes stays
            // "1024 B"; terabytes is the largest unit and is never exceeded.
            if (size > 1024)
            {
                unit = Resources.Kilobyte;
                size /= 1024;
            }
            if (size > 1024)
            {
                unit = Resources.Megabyte;
                size /= 1024;
            }
            if (size > 1024)
            {
                unit = Resources.Gigabyte;
                size /= 1024;
            }
            if (size > 1024)
            {
                unit = Resources.Terabyte;
                size /= 1024;
            }

            // Precision shrinks as the value grows: 1536 bytes gives "1.5 KB", 12.345 gives 12.3,
            // and 150.6 gives 151.
            return string.Format
            (
                LocalizationManager.CurrentUICulture,
                "{0} {1}",
                Math.Round
                (
                    size,
                    size >= 10 ?
                    size >= 100 ?
                    0
                    : 1
                    : 2
                 ),
                 unit
            );
        }
        // Gets the temporary file name of the
        // specified path.
        // 获取指定路径的临时文件名。
        public static string GetTempFileName(string path)
        {
            string extension = Path.GetExtension(path);
            // A GUID-based suffix keeps each viewing copy unique, so a copy already opened in
            // another program is never overwritten.
            string viewingName = Path.GetFileNameWithoutExtension(path) +
                GuidEncoder.Encode(Guid.NewGuid()) +
                extension;

            return Path.Combine(ViewingFolderPath, viewingName);
        }

        /// <summary>
        /// Loads the temporary file of the specified
        /// path.
        /// 加载指定路径的临时文件。
        /// </summary>
        /// <param name="path">
        /// Specifies the directory of the file to load.
        /// 指定要加载的文件的路径。
        /// </param>
        public static void LoadViewingFile(string path)
        {
            string viewingFile = GetTempFileName(path);
            FileInfo fileInfo = new FileInfo(path);

            // The copy is opened instead of the source so the viewer cannot lock or change the
            // original; copy failures are not caught here.
            fileInfo.CopyTo(viewingFile, true);

            try
            {
                // The copy is opened with the shell's default handler for its extension; start
                // failures are only logged.
                Process.Start(viewingFile);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        // Cleans up all temporary data in helper
        // directory.
        // 清理帮助器目录中的所有临时数据。
        public static void CleanUpTemporaryData()
        {
            if (Directory.Exists(ViewingFolderPath))
            {
                // Files are deleted one by one first so that files locked by a viewer are skipped
                // individually; the recursive delete that follows then removes whatever remains.
                string[] files = Directory.GetFiles(ViewingFolderPath);

                for (int i = 0; i < files.Length; i++)
                {
                    string temporaryFile = files[i];
                    try
                    {
                        File.Delete(temporaryFile);
                    }
                    catch { }
                }

                try
                {
                    // This delete fails if any file is still locked, in which case the folder and
                    // the rest of its contents stay.
                    Directory.Delete(ViewingFolderPath, true);
                }
                catch { }

                // The viewing folder is recreated immediately because other methods write into it
                // without checking.
                CreateViewingDirectory();
            }

            DateTime invokedTime = DateTime.Now;

            // Retries for up to two seconds while the temporary
            // data folder is still in use.
            // 当临时数据文件夹仍在使用时，最多重试两秒。
            bool hasSucceeded;
            // Clearing can fail while files are still held open, so the whole block is retried
            // until it succeeds or two seconds have passed since the call; any failure after that
            // is dropped silently.
            do
            {
                try
                {
                    // Subscribers are notified before the folder is deleted, on every attempt, so
                    // they can release files inside it; the handler receives null sender and null
                    // arguments.
                    if (TemporaryDataFolderClearedEvent != null)
                        TemporaryDataFolderClearedEvent(null, null);

                    // Reading Instance here also creates the singleton, and with it the
                    // application and viewing folders, if it did not already exist.
                    if (Directory.Exists(Instance.TemporaryDataFolderPath))
                    {
                        string[] recoveryFiles = Directory.GetFiles(Instance.TemporaryDataFolderPath, "*.bak", SearchOption.AllDirectories);
                        for (int i = 0; i < recoveryFiles.Length; i++)
                        {
                            string recoveryFile = recoveryFiles[i];
                            File.Delete(recoveryFile);
                        }

                        // Deletion is recursive, so files other than the .bak ones are removed
                        // along with the folder.
                        Directory.Delete(Instance.TemporaryDataFolderPath, true);
                    }

                    hasSucceeded = true;
                }
                catch
                {
                    hasSucceeded = false;
                }
            }
            while (!hasSucceeded && DateTime.Now < invokedTime.AddSeconds(2));
        }
        // Clean up redundant temporary data files.
        // 清理冗余的临时数据文件。
        public static void CleanUpRedundantTemporaryData()
        {
            string applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string jmftFolderPath = Path.Combine(applicationDataPath, ApplicationFolderName);

            if (Directory.Exists(jmftFolderPath))
            {
                string[] subFolders = Directory.GetDirectories(jmftFolderPath, "*");
                for (int i = 0; i < subFolders.Length; i++)
                {
                    string folder = subFolders[i]; //Folder name (GUID Values)

                    //Not valid folder for data management, omit it!
                    if (folder.Contains(MapCacheFolderName) ||
                        folder.Contains(RecoveryFolderName))
                    {
                        continue;
                    }

                    // Files are deleted before the folder so that the viewing folder can be
                    // emptied yet kept; files that cannot be deleted are left in place.
                    TryDeleteFilesInDirectory(folder, "*.*", SearchOption.AllDirectories);

                    // The viewing folder itself is preserved because ViewingFolderPath and
                    // LoadViewingFile expect it to exist.
                    if (folder.EndsWith(ViewingFolderName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    TryDeleteDirectory(folder, true);
                }
            }
        }

        // Creates main application directory in 
        // local application data folder.
        // 在本地应用程序数据文件夹中创建主应用程序目录。
        private static void CreateApplicationDirectory()
        {
            string appDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            appDirectory = Path.Combine(appDirectory, ApplicationFolderName);

            if (!Directory.Exists(appDirectory))
            {
                try
                {
                    Directory.CreateDirectory(appDirectory);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }
        // Creates the viewing directory in the
        // main application data folder.
        // 在主应用程序数据文件夹中创建查看目录。
        private static void CreateViewingDirectory()
        {
            string viewingDirectory = ViewingFolderPath;

            if (!Directory.Exists(viewingDirectory))
            {
                try
                {
                    Directory.CreateDirectory(viewingDirectory);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        // Try to delete a directory.
        // 尝试删除目录。
        public static void TryDeleteDirectory(string folderName, bool isRecursive)
        {
            try
            {
                Directory.Delete(folderName, isRecursive);
            }
            catch { }
        }
        // Try to delete a set of a file.
        // 尝试删除一组文件。
        public static void TryDeleteFilesInDirectory(string filesPath, string searchPattern, SearchOption searchOption)
        {
            // GetFiles itself is outside any try block, so a missing or inaccessible folder throws
            // to the caller.
            string[] redundantTemporaryFiles = Directory.GetFiles(filesPath, searchPattern, searchOption);
            for (int i = 0; i < redundantTemporaryFiles.Length; i++)
            {
                TryDeleteFile(redundantTemporaryFiles[i]);
            }
        }
        // Attempts to delete a file.
        // 试图删除一个文件。
        public static void TryDeleteFile(string fileName)
        {
            try
            {
                // Every failure is swallowed, so callers cannot tell whether the file was removed.
                if (File.Exists(fileName)) File.Delete(fileName);
            }
            catch { }
        }

        /// <summary>
        /// Gets the file name that can be safely used in the file
        /// system.
        /// 获取可安全在文件系统中使用的文件名。
        /// </summary>
        /// <param name="fileName">
        /// Specifies the name of the file that can be safely used
        /// in a file system.
        /// 指定可安全在文件系统中使用的文件名。
        /// </param>
        /// <returns></returns>
        public static string GetSafeFileName(string fileName)
        {
            int invalidIndex;
            // Each pass removes only the first offending character and searches again from the
            // start, so "a:b?c" becomes "abc" after two passes; an empty name returns unchanged.
            while ((invalidIndex = fileName.IndexOfAny(InvalidFileNameCharacters)) != -1)
            {
                fileName = fileName.Remove(invalidIndex, 1);
            }

            return fileName;
        }
        /// <summary>
        /// Gets the set of invalid path characters and all invalid file characters.
        /// https://msdn.microsoft.com/en-us/library/system.io.path.getinvalidpathchars
        /// 获取无效路径的字符集以及所有无效文件字符。
        /// https://msdn.microsoft.com/en-us/library/system.io.path.getinvalidpathchars
        /// </summary>
        private static char[] InvalidFileNameCharacters
        {
            get
            {
                if (_invalidFileNameCharacters == null)
                {
                    char[] pathChars = Path.GetInvalidPathChars();
                    char[] fileChars = Path.GetInvalidFileNameChars();

                    // The array has one slot beyond both sets so that '#' can be appended last;
                    // entries present in both sets simply appear twice, which IndexOfAny
                    // tolerates.
                    _invalidFileNameCharacters = new char[pathChars.Length + fileChars.Length + 1];

                    int index = 0;

                    for (int i = 0; i < fileChars.Length; i++)
                    {
                        char invalidFileCharacter = fileChars[i];
                        _invalidFileNameCharacters[index] = invalidFileCharacter;
                        index++;
                    }

                    for (int i = 0; i < pathChars.Length; i++)
                    {
                        char invalidPathCharacter = pathChars[i];
                        _invalidFileNameCharacters[index] = invalidPathCharacter;
                        index++;
                    }

                    // '#' is removed as well even though the file system accepts it, so returned
                    // names never contain it.
                    _invalidFileNameCharacters[index] = '#';
                }

                return _invalidFileNameCharacters;
            }
        }
        #endregion

    }
}

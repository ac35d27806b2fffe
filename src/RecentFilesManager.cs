/*
 * Keeps one lazily created list of recently opened file paths, newest first, saved as XML in the
 * local application data folder. The constructor loads the saved list, dropping paths missing on
 * disk and trimming it to the RecentFilesNumber setting. Each accepted add, each remove and each
 * clear rewrites the whole file and, unless the caller passes false, refreshes the taskbar jump
 * list. RecentFiles exposes the same collection the manager edits, so bound UI sees the changes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    sealed class RecentFilesManager
    {
        private static RecentFilesManager _instance;

        private readonly string _recentFilesFilePath;
        private ObservableCollection<string> _recentFiles;


        public static RecentFilesManager Instance
        {
            // The instance is created on first access, with no locking around creation.
            get { return _instance ?? (_instance = new RecentFilesManager()); }
        }

        public ObservableCollection<string> RecentFiles
        {
            get { return _recentFiles; }
        }

        public bool IsRecentFilesListEmpty
        {
            get { return _recentFiles.Count == 0; }
        }

        private RecentFilesManager()
        {
            _recentFilesFilePath = FoldersManager.GetLocalApplicationDataPath("RecentFiles.xml");
            _recentFiles = new ObservableCollection<string>();
            // Loading replaces _recentFiles with the deserialized collection, so it has to finish
            // before anything reads RecentFiles.
            LoadRecentFiles();
        }

        public void AddToRecentFiles(string filename, bool updateJumpList = true)
        {
            // Removing first moves an existing entry to the top instead of duplicating it. A name
            // that is then rejected stays removed, but the file is not saved.
            _recentFiles.Remove(filename);

            if (string.IsNullOrEmpty(filename))
                return;

            // Only names carrying one of the two accepted extensions are kept; any other name
            // returns without saving.
            if (FileExtensions.FileHasExtension(filename, "UNREADABLE_EXTENSION") == false
                && FileExtensions.FileHasExtension(filename, "." + AllConstants.ZipFileExtension) == false)
                return;

            _recentFiles.Insert(0, filename);

            // An insert grows the list by one at most, so dropping the single entry at index
            // RecentFilesNumber restores the cap; with a cap of 5 and six entries, index 5, the
            // oldest, goes.
            if (_recentFiles.Count > Properties.Settings.Default.RecentFilesNumber)
                _recentFiles.RemoveAt(Properties.Settings.Default.RecentFilesNumber);

            SaveRecentFiles(updateJumpList);
        }

        public void ClearRecentFilesList(bool updateJumpList = true)
        {
            _recentFiles.Clear();
            SaveRecentFiles(updateJumpList);
        }

        public void RemoveRecentFile(string fileName, bool updateJumpList = true)
        {
            _recentFiles.Remove(fileName);
            SaveRecentFiles(updateJumpList);
        }

        private void LoadRecentFiles()
        {
            try
            {
                if (File.Exists(_recentFilesFilePath) == false)
                    //RecentFiles.xml not found in user data directory - return
                    return;

                var recentFilesSerializer = new XmlSerializer(typeof(ObservableCollection<string>));
                using (TextReader textReader = new StreamReader(_recentFilesFilePath, Encoding.UTF8))
                using (XmlReader xmlReader = XmlReader.Create(textReader,
                    new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // The deserialized collection replaces the empty one made in the constructor.
                    _recentFiles = (ObservableCollection<string>)recentFilesSerializer.Deserialize(xmlReader);
                }

                // check if those file from recent list exist, if not delete them from the list
                for (int i = 0; i < _recentFiles.Count; i++)
                {
                    // A path missing on disk is removed, and i is decremented so the element that
                    // shifted into slot i is checked next.
                    if (File.Exists(_recentFiles[i]) == false)
                    {
                        _recentFiles.RemoveAt(i);
                        i--;
                    }
                }

                // This is a loop because the saved file may hold more paths than the current
                // setting allows; 8 paths with a setting of 5 drop index 5 three times.
                while (_recentFiles.Count > Properties.Settings.Default.RecentFilesNumber)
                    _recentFiles.RemoveAt(Properties.Settings.Default.RecentFilesNumber);
            }
            catch (Exception exception)
            {
                // A read or parse failure is logged, and the manager keeps the list it had before
                // the failure.
                Logger.LogException(exception);
            }
        }

        private void SaveRecentFiles(bool updateJumpList = true)
        {
            XmlSerializer recentFilesSerializer = new XmlSerializer(typeof(ObservableCollection<string>));
            // The file is overwritten, not appended, with the full current list.
            using (TextWriter textWriter = new StreamWriter(_recentFilesFilePath, false, Encoding.UTF8))
            {
                recentFilesSerializer.Serialize(textWriter, _recentFiles);
            }

            if (updateJumpList)
                UpdateJumpList();
        }

        // Kept apart so that saving the list loads no WPF type when the jump list is left alone.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void UpdateJumpList()
        {
            TaskBarManager.AddRecentFiles();
        }
    }
}

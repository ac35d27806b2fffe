/*
 * Runs the family file's lifecycle in the WPF app: new, open, save, save-as, close, backup, merge
 * and GEDCOM import and export. It does this by switching application and password views and
 * hooking the family's FileSaved and FileLoaded events. Static state (Status, FileName, Options
 * and the pending after-save handler) carries a command's intent across a save that finishes
 * later. A command such as New, Backup or ImportGedcom sets Status, PromptToSave may start a save,
 * and FileSaved then reads Status to pick the next view. Targets that need a password are handed
 * to the create- or input-password view through FileName and Options instead of being handled
 * here.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree
{
    internal static class FileManager
    {
        /// <summary>
        /// Read by Save to decide whether to hook FileSaved, and by FileSaved to choose the
        /// follow-up view. Commands put it back to None unless a save they started is still
        /// pending.
        /// </summary>
        private static FileManagerStatus _status;
        /// <summary>
        /// Path handed to the password view when a password must be created (Save, SaveFamilyAs) or
        /// entered (OpenFile) before the file can be written or read.
        /// </summary>
        private static string _fileName;
        /// <summary>
        /// Save scope for the create-password view to apply once the password exists; Save always
        /// stores AllPeople, SaveFamilyAs stores the caller's choice.
        /// </summary>
        private static SaveAsDialog.SaveAsOptions _options;
        /// <summary>
        /// The one-shot handler that AfterSave registered most recently, kept so CancelSave can
        /// detach it. Only one is remembered, so a second AfterSave call before the first fires
        /// replaces the reference.
        /// </summary>
        private static EventHandler<EventArgs> _afterSave;

        public static FileManagerStatus Status
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] get => 
            _status;
            [MethodImpl(MethodImplOptions.NoInlining)] set => 
            _status = value;
        }

        public static string FileName
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] get => 
            _fileName;
            [MethodImpl(MethodImplOptions.NoInlining)] set => 
            _fileName = value;
        }

        public static SaveAsDialog.SaveAsOptions Options
        { 
            [MethodImpl(MethodImplOptions.NoInlining)] get => 
            _options;
            [MethodImpl(MethodImplOptions.NoInlining)] set => 
            _options = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FileManager()
        {
            // Without this the field would start at 0, which is Saving, not the idle state.
            _status = FileManagerStatus.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void New()
        {
            // Set before prompting because a Yes starts a save whose FileSaved handler later reads
            // this value to open the new-family view.
            Status = FileManagerStatus.New;
            // When there is nothing worth saving, PromptToSave returns No and has already reset
            // Status, so the new-family view opens directly.
            MessageBoxResult result = PromptToSave("");
            if (result == MessageBoxResult.No)
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.NewFamily;
            }
            // As in Backup, only Yes keeps the status, so FileSaved opens the new-family view
            // once the save finishes.
            if (result != MessageBoxResult.Yes)
            {
                Status = FileManagerStatus.None;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Close()
        {
            // Uses None rather than Closing, so a save started from this prompt also subscribes
            // FileSaved, which updates the recent files and shows the chart again.
            Status = FileManagerStatus.None;
            MessageBoxResult result = PromptToSave("");
            // After Yes the family is closed once the save has finished, by Close again, which then
            // finds nothing to save. No clears the data and releases the file lock at once. Only
            // Cancel keeps the family open.
            if (result == MessageBoxResult.Yes)
            {
                AfterSave(Close);
            }
            else if (result == MessageBoxResult.No)
            {
                Data.Instance.Family.ResetDataCollection();
                LockHandler.UnlockFile();
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
            }
            // After Yes the pending work is held by the AfterSave callback, not by Status, so the
            // status can be cleared here in every case.
            Status = FileManagerStatus.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult PromptToSave(string messageBoxText = "")
        {
            // New, Close, OpenFamily and ImportGedcom pass an empty text and get the standard
            // not-saved message; Backup passes its own.
            if (string.IsNullOrEmpty(messageBoxText))
            {
                messageBoxText = Resources.NotSavedMessage;
            }

            // A clean family, one with zero people, a protected one, or the welcome screen all
            // count as nothing to save. Returning No lets callers proceed as if the user declined.
            // For example, a dirty family with 0 people is never prompted for.
            if (!Data.Instance.Family.IsDirty
                || Data.Instance.People.Count == 0
                || Data.Instance.Family.IsProtected
                || ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Welcome)
            {
                Status = FileManagerStatus.None;
                return MessageBoxResult.No;
            }

            // Yes saves first and then returns Yes. The caller then leaves the next step to
            // FileSaved, driven by Status, or to AfterSave. No means go on without saving. Cancel
            // means stop, and so does a save dialog closed without a file.
            MessageBoxResult result = MessageBox.WPFMessageBox.Show(messageBoxText, Resources.Dialogs_Save, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
            // Save returns false only when no file name was chosen. It also returns true when it
            // hands off to the create-password view, so a Yes may still end without a save;
            // CancelSave then drops what was waiting.
            if (result == MessageBoxResult.Yes && !Save())
            {
                result = MessageBoxResult.Cancel;
            }
            return result;
        }

        /// <summary>
        /// Runs next once the save that a prompt started has finished, after every handler of
        /// FileSaved, so that nothing clears the temporary folder while the save packs it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AfterSave(Action next)
        {
            // Declared as null first so the lambda can refer to itself and detach on its first
            // call, which makes it fire only once.
            EventHandler<EventArgs> saved = null;
            saved = (sender, e) =>
            {
                // Detached before next is queued, so when next saves again (Close or OpenFamily
                // re-prompting) this handler does not run a second time.
                Data.Instance.Family.FileSaved -= saved;
                Application.Current.Dispatcher.BeginInvoke(next);
            };
            _afterSave = saved;
            Data.Instance.Family.FileSaved += saved;
        }

        /// <summary>
        /// Answers a prompt's save as Cancel when the create-password view that was to finish it is
        /// cancelled: what waited for the save is dropped and the status cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CancelSave()
        {
            // Also resets Status so a later, unrelated FileSaved does not act on the abandoned
            // command.
            Data.Instance.Family.FileSaved -= _afterSave;
            _afterSave = null;
            Status = FileManagerStatus.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Save()
        {
            // Listeners of TemporaryDataFolderClearedEvent, if any, are notified with null sender
            // and arguments before the save. The save then uses the family's current full file
            // name, and an empty name makes the overload below ask for one.
            if (FoldersManager.TemporaryDataFolderClearedEvent != null)
            {
                FoldersManager.TemporaryDataFolderClearedEvent.Invoke(null, null);
            }
            return Save(Data.Instance.Family.FullyQualifiedFileName);
        }

        /// <summary>
        /// Returns false when no file was chosen, so nothing is saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Save(string filename)
        {
            // An empty name, or one with the plain family extension, is replaced by a Save As
            // choice of the FamilyX type. Only the first selected path is used, and a null result
            // means the dialog was dismissed.
            if (string.IsNullOrEmpty(filename) || FileExtensions.FileHasExtension(filename, "." + AllConstants.FamilyFileExtension))
            {
                string[] activeFileNames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.FamilyX, Resources.Dialogs_SaveAs, string.Empty);
                filename = activeFileNames != null ? activeFileNames[0] : null;
            }

            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            // Files with this extension need a password. The name and options are kept in FileName
            // and Options, and without a password the create-password view finishes the save.
            // SaveOption AllPeople marks a plain whole-family save (the password view saves
            // nothing for None).
            if (FileExtensions.FileHasExtension(filename, "." + AllConstants.WebsiteFileExtension))
            {
                FileName = filename;
                SaveAsDialog.SaveAsOptions options = default(SaveAsDialog.SaveAsOptions);
                options.SaveOption = SaveAsDialog.SaveAsType.AllPeople;
                Options = options;
                if (!Data.Instance.Family.HasPassword)
                {
                    ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Password;
                    PasswordViewManager.Instance.CurrentView = PasswordViewManager.PasswordView.CreatePassword;
                    return true;
                }
            }

            // Shows the saving holding view and a busy taskbar. When Status allows it, FileSaved
            // later moves the app to the next view.
            ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Saving);
            TaskBarManager.ShowIndeterminateState();
            // For Closing and Merging the FileManager handler is not attached, so no recent-file
            // update or view switch follows the save and the caller must handle what comes next.
            if (Status != FileManagerStatus.Closing && Status != FileManagerStatus.Merging)
            {
                Data.Instance.Family.FileSaved += new EventHandler<EventArgs>(FileSaved);
            }
            // A true result means the save was started, not that the file is already written.
            Data.Instance.Family.Save(filename, false);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveFamilyAs(SaveAsDialog.SaveAsOptions options)
        {
            // Save-as always asks for a path, even when the family already has a file name.
            // Dismissing the dialog returns to the chart without saving.
            string[] strArray = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.FamilyX, Resources.Dialogs_SaveAs, string.Empty);
            string filename = null;
            if (strArray != null)
            {
                filename = strArray[0];
            }

            if (string.IsNullOrEmpty(filename))
            {
                ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
                return;
            }

            // For a FamilyX target the chosen scope is stored in Options, so the create-password
            // view can apply it after the password is set.
            if (FileExtensions.FileHasExtension(filename, "." + AllConstants.FamilyXFileExtension))
            {
                FileName = filename;
                Options = options;
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Password;
                PasswordViewManager.Instance.CurrentView = PasswordViewManager.PasswordView.CreatePassword;
                return;
            }

            ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Saving);
            TaskBarManager.ShowIndeterminateState();
            // Hooked before any save call, so completion is caught even if the family raises
            // FileSaved before its save method returns.
            Data.Instance.Family.FileSaved += new EventHandler<EventArgs>(FileSaved);

            SaveAsDialog.SaveAsType saveOption = options.SaveOption;
            // Each scope maps to a different family save. Privacy is passed to all of them, and
            // CurrentPersonWith also passes the Ancestors and Descendants generation counts.
            switch (saveOption)
            {
                case SaveAsDialog.SaveAsType.CurrentPerson:
                {
                    Data.Instance.Family.SaveCurrent(filename, options.Privacy, null);
                    break;
                }
                case SaveAsDialog.SaveAsType.CurrentPersonAndImmediateRelatives:
                {
                    Data.Instance.Family.SaveDirect(filename, options.Privacy, null);
                    break;
                }
                case SaveAsDialog.SaveAsType.CurrentPersonWith:
                {
                    Data.Instance.Family.SaveGenerations(filename, options.Ancestors, options.Descendants, options.Privacy, null);
                    break;
                }
                case SaveAsDialog.SaveAsType.AllPeople:
                {
                    Data.Instance.Family.Save(filename, options.Privacy);
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FileSaved(object sender, EventArgs e)
        {
            // Detaches itself first. A new delegate to the same static method compares equal to
            // the one added in Save, so this removes exactly one earlier subscription.
            Data.Instance.Family.FileSaved -= new EventHandler<EventArgs>(FileSaved);

            // During a merge the save belongs to the merge, so only memory is reclaimed. Recent
            // files and the current view stay as they are.
            if (ApplicationViewManager.Instance.CurrentAction == ApplicationViewManager.ApplicationAction.Merging)
            {
                GarbageCollectorHelper.CollectGarbage();
                return;
            }

            // Records the family's full file name after the save, which is the file just written
            // when Save As picked a new path.
            RecentFilesManager.Instance.AddToRecentFiles(Data.Instance.Family.FullyQualifiedFileName, true);

            // Status picks the follow-up. New, Importing and Backup open their views and return to
            // None; Closing leaves the view to the closing code; every other value shows the
            // chart.
            switch (Status)
            {
                case FileManagerStatus.New:
                {
                    ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.NewFamily);
                    Status = FileManagerStatus.None;
                    return;
                }
                case FileManagerStatus.Importing:
                {
                    ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.ImportGedcom);
                    ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Importing;
                    Status = FileManagerStatus.None;
                    return;
                }
                case FileManagerStatus.Backup:
                {
                    // Backup sets the view directly and also restores the taskbar and re-enables
                    // the main window, then goes to the export action for the backup view.
                    ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Backup;
                    ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
                    TaskBarManager.Restore();
                    Application.Current.MainWindow.IsEnabled = true;
                    Status = FileManagerStatus.None;
                    return;
                }
                case FileManagerStatus.Closing:
                {
                    break;
                }
                default:
                {
                    ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
                    break;
                }
            }

            // Reached only for Closing and for the default chart case, because the other cases
            // return early.
            GarbageCollectorHelper.CollectGarbage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenFamily()
        {
            // Only Cancel aborts. After Yes the save has already been started, and opening goes
            // on once it has finished, by OpenFamily again, which then finds nothing to save.
            MessageBoxResult result = PromptToSave("");
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }
            if (result == MessageBoxResult.Yes)
            {
                AfterSave(OpenFamily);
                return;
            }

            // When the dialog is dismissed, the view depends on whether a family is loaded: 0
            // people shows NewFamily, otherwise the chart.
            string[] fileNames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Open, FileDialog.FileType.AllMyFamilyTreeFiles, Resources.Dialogs_Open, string.Empty);
            string filename = fileNames != null ? fileNames[0] : null;

            if (!string.IsNullOrEmpty(filename))
            {
                OpenFile(filename);
            }
            else
            {
                if (Data.Instance.People.Count == 0)
                {
                    ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.NewFamily;
                }
                else
                {
                    ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenFile(string filename)
        {
            // FamilyX files are not loaded here. The read-only flag and current lock are released
            // and the path is stored, and the input-password view loads the file once the password
            // is entered.
            if (!string.IsNullOrEmpty(filename)
                && File.Exists(filename)
                && FileExtensions.FileHasExtension(filename, "." + AllConstants.FamilyXFileExtension))
            {
                LockHandler.ReleaseReadOnly(filename);
                LockHandler.UnlockFile();
                FileName = filename;
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Password;
                PasswordViewManager.Instance.CurrentView = PasswordViewManager.PasswordView.InputPassword;
                return;
            }

            // Plain family and zip files are loaded directly after the same release of the
            // read-only flag and the lock.
            if (!string.IsNullOrEmpty(filename)
                && File.Exists(filename)
                && (FileExtensions.FileHasExtension(filename, "." + AllConstants.FamilyFileExtension)
                    || FileExtensions.FileHasExtension(filename, "." + AllConstants.ZipFileExtension)))
            {
                LockHandler.ReleaseReadOnly(filename);
                LockHandler.UnlockFile();

                try
                {
                    // A creation time of DateTime.MinValue is replaced with the current time, and
                    // the access time is always refreshed. Any failure is only written to the
                    // console and loading goes on.
                    if (File.GetCreationTime(filename) == DateTime.MinValue)
                    {
                        File.SetCreationTime(filename, DateTime.Now);
                    }
                    File.SetLastAccessTime(filename, DateTime.Now);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                ApplicationViewManager.HoldingView(ApplicationViewManager.ApplicationAction.Loading);
                TaskBarManager.ShowIndeterminateState();
                // Hooked before LoadFamily so the handler is in place whenever the family reports
                // completion.
                Data.Instance.Family.FileLoaded += new EventHandler<EventArgs>(FileLoaded);
                Data.Instance.Family.LoadFamily(filename, null);
                return;
            }

            // Reached for an empty name, a missing file or any other extension. The file is
            // reported as no longer existing and removed from recent files.
            MessageBox.WPFMessageBox.Show(
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.MessageBoxes_TheFileNoLongerExists, Path.GetFileName(filename)),
                Resources.MessageBoxes_ProblemOpeningFile,
                MessageBoxButton.OK,
                MessageBoxImage.None);
            RecentFilesManager.Instance.RemoveRecentFile(filename, true);

            // An empty full file name means no family file is open, so the welcome view is shown
            // instead of the chart.
            if (string.IsNullOrEmpty(Data.Instance.Family.FullyQualifiedFileName))
            {
                ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Welcome);
            }
            else
            {
                ApplicationViewManager.DefaultView(ApplicationViewManager.ApplicationView.Chart);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FileLoaded(object sender, EventArgs e)
        {
            Data.Instance.Family.FileLoaded -= new EventHandler<EventArgs>(FileLoaded);

            ApplicationViewManager.ApplicationView view;
            // The chart is shown only when loading succeeded and produced at least one person;
            // otherwise NewFamily. The file is added to recent files in both cases.
            if (Data.Instance.Family.Loaded && Data.Instance.People.Count != 0)
            {
                view = ApplicationViewManager.ApplicationView.Chart;
            }
            else
            {
                view = ApplicationViewManager.ApplicationView.NewFamily;
            }

            RecentFilesManager.Instance.AddToRecentFiles(Data.Instance.Family.FullyQualifiedFileName, true);
            ApplicationViewManager.DefaultView(view);
            GarbageCollectorHelper.CollectGarbage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportGedcom()
        {
            // Same pattern as New: Status is kept only for Yes, so FileSaved can open the import
            // view once the save completes.
            Status = FileManagerStatus.Importing;
            MessageBoxResult result = PromptToSave("");
            if (result == MessageBoxResult.No)
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.ImportGedcom;
            }
            // Only Yes keeps the status, for FileSaved to open the import view after the save.
            if (result != MessageBoxResult.Yes)
            {
                Status = FileManagerStatus.None;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportGedcom(string filename, Encoding encoding)
        {
            // Loading is the current action during the import and None afterwards. An empty file
            // name skips the import, leaves succeeded true, and picks the view from the existing
            // people count.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Loading;
            bool succeeded = true;

            if (!string.IsNullOrEmpty(filename))
            {
                TaskBarManager.ShowIndeterminateState();
                // The current family is cleared before parsing. After a failure the welcome view
                // is shown rather than the chart.
                Data.Instance.Family.ResetDataCollection();
                try
                {
                    GedcomImport import = new GedcomImport();
                    import.Import(Data.Instance.Family, filename, encoding);
                    // Completion is signalled to the family before the people collection raises
                    // its content-changed notification.
                    Data.Instance.Family.LoadGedcomComplete();
                    Data.Instance.People.OnContentChanged();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    succeeded = false;
                    MessageBox.WPFMessageBox.Show(Resources.Gedcom_ImportFailedMessage, Resources.Dialogs_Import, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            TaskBarManager.Restore();

            if (succeeded && Data.Instance.People.Count != 0)
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            }
            else
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
            }

            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExportGedcom(string filename, string gedcomEncoding)
        {
            GedcomExport export = new GedcomExport();
            string exportedFilesFolder = string.Empty;

            // When the ExportGedcomFiles setting is on, media are first copied into a folder named
            // after the GEDCOM file (without extension) in the same directory. Otherwise the
            // exporter gets an empty folder path.
            if (Properties.Settings.Default.ExportGedcomFiles)
            {
                exportedFilesFolder = ExportFiles(true, false, true, true, Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
            }

            // Starts at 5.5; 5.6 is checked last, so with both settings on, 5.6 wins over 5.5.1.
            Version version = new Version(5, 5);
            if (Properties.Settings.Default.UseGedcom551)
            {
                version = new Version(5, 5, 1);
            }
            if (Properties.Settings.Default.UseGedcom56)
            {
                version = new Version(5, 6);
            }

            export.Export(Data.Instance.Family, filename, exportedFilesFolder, version, Properties.Settings.Default.StrictGedcom, gedcomEncoding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportFiles(bool extractPhotos, bool extractStories, bool extractAttachments, bool extractAudioVideo, string folderPath, string folderName)
        {
            // An empty target path exports nothing and returns an empty string, which ExportGedcom
            // passes on as no media folder.
            if (string.IsNullOrEmpty(folderPath))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(folderName))
            {
                folderName = Resources.FileManager_ExtractedFiles;
            }

            string temporaryFolderPath = FoldersManager.Instance.TemporaryDataFolderPath;
            // The returned path is the created folder's full path, which is what the caller gets
            // back.
            folderPath = FoldersManager.CreateNewFolder(folderPath, folderName).FullName;

            ExportFilesOfType(extractAttachments, folderPath, "", temporaryFolderPath);
            ExportFilesOfType(extractPhotos, folderPath, "", temporaryFolderPath);

            // Stories are written to the temporary folder before the stories pass, so stories that
            // exist only as imported GEDCOM text are among the files copied.
            foreach (Person person in Data.Instance.People)
            {
                // Only people who have a story but no relative path are written, using their
                // GEDCOM import text and a file name built from their full name and id.
                if (person.HasStory && string.IsNullOrWhiteSpace(person.Story.RelativePath))
                {
                    string storyFileName = new StringBuilder(person.PrimaryName.FullName + "" + person.Id + "").Append("").ToString();
                    person.Story.Save(person.Story.GedcomImportStoryText, storyFileName);
                }
            }

            ExportFilesOfType(extractStories, folderPath, "", temporaryFolderPath);
            ExportFilesOfType(extractAudioVideo, folderPath, "", temporaryFolderPath);

            return folderPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExportFilesOfType(bool shouldExtractType, string folderPath, string subFolderName, string temporaryFolderPath)
        {
            // Files are listed before the flag is checked. Nothing is copied when the flag is off
            // or the source folder does not exist.
            string[] files = null;
            string sourceFolder = Path.Combine(temporaryFolderPath, subFolderName);
            if (Directory.Exists(sourceFolder))
            {
                files = Directory.GetFiles(sourceFolder, "", SearchOption.AllDirectories);
            }

            if (!shouldExtractType || files == null)
            {
                return;
            }

            // The destination folder is created first, so each copy has a target directory.
            Directory.CreateDirectory(Path.Combine(folderPath, subFolderName));
            foreach (string file in files.Where(IsExportableFile))
            {
                ExportFile(folderPath, subFolderName, file);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExportFile(string folderPath, string subFolderName, string file)
        {
            // Directory entries whose name part is empty are skipped. The null-coalesce covers
            // GetFileName returning null.
            string name = Path.GetFileName(file) ?? string.Empty;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            try
            {
                // Copies overwrite existing files. A failing copy is logged and skipped, so the
                // remaining files are still exported.
                if (Path.GetExtension(name) != "")
                {
                    FileInfo fileInfo = new FileInfo(file);
                    fileInfo.CopyTo(Path.Combine(Path.Combine(folderPath, subFolderName), name), true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Merge(string fileName)
        {
            // The action is set before the empty-name check. FileSaved tests this action to skip
            // recent files and view changes for saves during a merge.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Merging;
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            Data.Instance.Family.MergeFamily(fileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Backup()
        {
            Status = FileManagerStatus.Backup;
            // Uses the backup-specific prompt text instead of the standard not-saved message.
            MessageBoxResult result = PromptToSave(Resources.Backup_SavePrompt);
            // Only Yes keeps the Backup status, so FileSaved can open the backup view after the
            // save. Without a save (No) the backup view opens here; Cancel ends the backup.
            if (result == MessageBoxResult.No)
            {
                ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Backup;
                ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
            }
            if (result != MessageBoxResult.Yes)
            {
                Status = FileManagerStatus.None;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExportableFile(string file)
        {
            // Predicate for ExportFilesOfType. ExportFile repeats the same extension test on the
            // bare file name.
            return Path.GetExtension(file) != "";
        }

        /// <summary>
        /// Values are explicit, and 0 (Saving) is what an unset field holds. Closing and Merging
        /// are only compared here, in Save, to skip the FileSaved hook.
        /// </summary>
        public enum FileManagerStatus
        {
            Saving = 0,
            New = 1,
            Merging = 2,
            Loading = 3,
            Closing = 4,
            None = 5,
            Backup = 6,
            Importing = 7,
        }
    }
}

/*
 * Drives the Windows taskbar entry of the main window: a jump list with three fixed tasks plus one
 * task per recent file, and the description, progress and overlay on the window's TaskbarItemInfo.
 * InitializeTaskBar creates and attaches the jump list, and it must run before AddRecentFiles,
 * which works on that stored list. The TaskBar property is looked up again on every call, so each
 * setter reaches whatever TaskbarItemInfo the main window has at that moment. When the user
 * removes a recent-file entry from the jump list, that removal is passed back to
 * RecentFilesManager.
 */
using Telvozo.MyFamilyTreeLocalization.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Shell;

namespace Telvozo.MyFamilyTree
{
    public static class TaskBarManager
    {        
        public static EventHandler<EventArgs> PauseButton_ClickEvent { get; set; }
        public static EventHandler<EventArgs> PlayButton_ClickEvent { get; set; }
        public static EventHandler<EventArgs> ThemeButton_ClickEvent { get; set; }

        private static JumpList jumpList;

        static JumpList JumpList
        {
            get
            {
                return TaskBarManager.jumpList;
            }
            set
            {
                TaskBarManager.jumpList = value;
            }
        }

        /// <summary>
        /// With no open windows this returns a new TaskbarItemInfo that is attached to nothing, so
        /// settings made then are not shown. Otherwise the first call creates one and attaches it
        /// to MainWindow, and later calls reuse it.
        /// </summary>
        static TaskbarItemInfo TaskBar
        {
            get
            {
                Application application = Application.Current;
                if (application.Windows.Count == 0)
                {
                    return new TaskbarItemInfo();
                }

                TaskbarItemInfo taskbarItemInfo = application.MainWindow.TaskbarItemInfo;
                if (taskbarItemInfo != null)
                {
                    return taskbarItemInfo;
                }

                taskbarItemInfo = new TaskbarItemInfo();
                application.MainWindow.TaskbarItemInfo = taskbarItemInfo;
                return taskbarItemInfo;
            }
        }

        public static void InitializeTaskBar()
        {
            JumpList = new JumpList();
            // The handler is subscribed before the first Apply because WPF reports entries the
            // user removed while Apply runs.
            JumpList.JumpItemsRemovedByUser += new EventHandler<JumpItemsRemovedEventArgs>(TaskBarManager.JumpList_JumpItemsRemovedByUser);
            JumpList.SetJumpList(Application.Current, JumpList);

            // Each argument string is the command line given to the application when its task is
            // launched. The final number selects an icon resource inside the entry assembly's
            // file.
            CreateJumpTask(JumpList, string.Empty, Resources.JumpList_StartANewFamilyTree, string.Empty, "ARGUMENT_NEW_FAMILY_TREE", 1);
            CreateJumpTask(JumpList, string.Empty, Resources.JumpList_Open, string.Empty, "ARGUMENT_OPEN", 2);
            CreateJumpTask(JumpList, string.Empty, Resources.JumpList_ImportGedcom, string.Empty, "ARGUMENT_IMPORT_GEDCOM", 9);

            AddRecentFiles();
            JumpList.Apply();
        }

        static void JumpList_JumpItemsRemovedByUser(object sender, JumpItemsRemovedEventArgs e)
        {
            for (int k = 0; k < e.RemovedItems.Count; k++)
            {
                JumpTask jumpTask = e.RemovedItems[k] as JumpTask;
                // Recent-file tasks keep their full path in Description, so that path identifies
                // the file to drop.
                RecentFilesManager.Instance.RemoveRecentFile(jumpTask.Description, false);
            }
        }

        static void CreateJumpTask(JumpList jumpList, string customCategory, string title, string description, string arguments, int iconIndex)
        {
            JumpTask jumpTask = new JumpTask();
            jumpTask.Title = title;

            // Empty values keep the JumpTask defaults. The fixed tasks pass no category, so they
            // stay out of the recent-files group.
            if (!string.IsNullOrEmpty(description))
            {
                jumpTask.Description = description;
            }

            if (!string.IsNullOrEmpty(customCategory))
            {
                jumpTask.CustomCategory = customCategory;
            }

            jumpTask.Arguments = arguments;
            jumpTask.IconResourcePath = Assembly.GetEntryAssembly().Location;
            jumpTask.IconResourceIndex = iconIndex;
            jumpList.JumpItems.Add(jumpTask);
        }

        public static void AddRecentFiles()
        {
            // Applying before the rebuild lets the shell report user-removed entries through the
            // handler before the recent-file tasks are regenerated.
            JumpList.Apply();

            // Matching items are collected first and removed in a separate loop, because changing
            // JumpItems while enumerating it would throw.
            List<JumpItem> list = new List<JumpItem>();
            foreach (JumpItem jumpItem in JumpList.JumpItems)
            {
                if (jumpItem.CustomCategory == Resources.JumpList_RecentFiles)
                {
                    list.Add(jumpItem);
                }
            }

            foreach (JumpItem jumpItem2 in list)
            {
                JumpList.JumpItems.Remove(jumpItem2);
            }

            foreach (string current in RecentFilesManager.Instance.RecentFiles)
            {
                // The quoted path is the command-line argument, and the file name alone is the
                // visible title.
                CreateJumpTask(JumpList, Resources.JumpList_RecentFiles, Path.GetFileName(current), current, string.Format(CultureInfo.InvariantCulture, "\"{0}\"", current), 4);
            }

            // The rebuilt list reaches the taskbar only when Apply is called.
            JumpList.Apply();
        }

        public static void SetDescription(string value)
        {
            TaskBarManager.TaskBar.Description = value;
        }

        /// <summary>
        /// The state is set to Normal on every call, so progress replaces an earlier error or
        /// indeterminate state. WPF reads ProgressValue as a fraction, so 0.25 shows a
        /// quarter-filled bar.
        /// </summary>
        public static void SetProgress(double value)
        {
            TaskBarManager.TaskBar.ProgressState = TaskbarItemProgressState.Normal;
            TaskBarManager.TaskBar.ProgressValue = value;
        }

        public static void ShowIndeterminateState()
        {
            TaskBarManager.TaskBar.ProgressState = TaskbarItemProgressState.Indeterminate;
        }

        public static void ShowErrorState()
        {
            TaskBarManager.TaskBar.ProgressState = TaskbarItemProgressState.Error;
        }

        public static void ShowSecureOverlay()
        {
            // The overlay is a 16-pixel thumbnail of the lock image, and ClearOverlay removes it.
            TaskBarManager.TaskBar.Overlay = PhotoThumbnailHelper.CaptureImageThumbnail("/fugue_lock.png", 16, true);
        }

        public static void ClearOverlay()
        {
            TaskBarManager.TaskBar.Overlay = null;
        }

        public static void Restore()
        {
            // Only the progress indicator is reset here. The description and overlay stay as they
            // were.
            TaskBarManager.TaskBar.ProgressState = TaskbarItemProgressState.None;
        }
    }
}

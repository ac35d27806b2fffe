/*
 * Runs a two-step backup screen. In the first step the user picks a destination: either a browsed
 * folder or a removable drive. Drives come from DriveInfo and the list is refreshed when a
 * device-change message arrives. NextButton_Click checks that choice and the optional zip
 * password, then SaveButton_Click writes the selected content. Saving builds a timestamped folder
 * path in newFileName, and each Backup* method reads it to place multimedia, HTML reports, GEDCOM
 * exports, place reports and a copy of the family file in that folder. With compression on, they
 * write to a staging folder instead, which ZipBackup packs into a zip beside the destination and
 * then deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;
using Ionic.Zip;
using Ionic.Zlib;


namespace Telvozo.MyFamilyTree
{
    public partial class BackupDialog
    {    // UserControl

        // USB disk detection

        private const int WM_DEVICECHANGE = 0x0219;

        #region Private Fields

        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;
        /// <summary>
        /// Path of the family file open at save time; BackupFamilyx copies from it and then locks
        /// it again.
        /// </summary>
        private string oldFileName;
        /// <summary>
        /// Full path of the backup copy of the family file; its directory is the backup folder that
        /// every Backup* method writes into, so it must be set before any of them runs.
        /// </summary>
        private string newFileName;
        /// <summary>
        /// Single letter taken from the selected USB list entry, such as "E", used to build the
        /// drive root "E:\".
        /// </summary>
        private string driveLetter;
        private string htmlfilepath;
        /// <summary>
        /// Set only when compression is chosen in SaveButton_Click and cleared by Reset, so it
        /// tells the end of the save to zip the staging folder instead of leaving files in place.
        /// </summary>
        private bool zipup;
        /// <summary>
        /// Raised while USB_Unchecked clears the list selection, so USBList_SelectionChanged does
        /// not tick the USB option again in response.
        /// </summary>
        private bool preventUSBselection;

        #endregion

        #region Constructor

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public BackupDialog()
        {
            InitializeComponent();

            // A zero-sized HwndSource creates a window whose only job here is to receive Windows
            // messages, so HwndSourceHook can react to WM_DEVICECHANGE while the dialog is open.
            var source = new HwndSource(0, 0, 0, 0, 0, "BackupDialog", IntPtr.Zero);

            if (source == null) return;
            source.AddHook(HwndSourceHook);

            // The password-mismatch markers start hidden and are shown only by NextButton_Click
            // when the two password boxes differ.
            key1.Visibility = Visibility.Collapsed;
            key2.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Event Handlers

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset clears the per-run paths and returns to the location step, so reopening the
            // dialog does not reuse a half-filled choice.
            Reset();
            ApplicationViewManager.Instance.ShowDiagramView();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is backed up unless a family file is open, because every output path is
            // derived from its name.
            if (String.IsNullOrWhiteSpace(Data.Instance.Family.FullyQualifiedFileName)) return;

            oldFileName = Data.Instance.Family.FullyQualifiedFileName;

            var dateTime = DateTime.Now;
            // The suffix has the form "-NEW-yyyy-MM-dd_HH-mm-ss", so for a file "Family.ft" the
            // folder becomes "Family-NEW-" plus the date and time to the second, which gives each
            // run its own folder.
            var timestamp = String.Format("-NEW-{0}", dateTime.ToString("yyyy-MM-dd_HH-mm-ss"));
            var folderName = Path.GetFileNameWithoutExtension(oldFileName) + timestamp;

            var destination = Folder.IsChecked;

            // The folder route is used only when Folder is ticked and a path was chosen; otherwise
            // control falls to the USB route, and the save silently stops if no drive is both
            // ticked and selected.
            if (!String.IsNullOrWhiteSpace(FileName.Text) && destination.Value)
            {
                newFileName = Path.Combine(FileName.Text,
                                           Path.Combine(folderName, Path.GetFileName(oldFileName)));
            }
            else
            {
                var bkDeviceSelectedItem = USBList.SelectedItem;
                if (bkDeviceSelectedItem == null) return;

                var usbIsChecked = USB.IsChecked;
                if (!usbIsChecked.Value) return;

                var selectedItem = USBList.SelectedItem.ToString();
                // List entries end in "(E:\)", so the character four places from the end is the
                // drive letter: for "Backup - 3 GB (E:\)" the last four characters are "E:\)" and
                // the substring yields "E".
                driveLetter = selectedItem.Substring(selectedItem.Length - 4, 1);
                newFileName = Path.Combine(String.Concat(driveLetter, @":\"),
                                           Path.Combine(folderName, Path.GetFileName(oldFileName)));
            }

            var backupFileName = String.Empty;
            var compress = CompressFile.IsChecked;

            if (compress.Value)
            {
                // The zip path is computed from the real destination before newFileName is
                // redirected: for "E:\Family-NEW-…\Family.ft" the directory "E:\Family-NEW-…" plus
                // ".zip" gives "E:\Family-NEW-….zip".
                backupFileName = String.Concat(Path.GetDirectoryName(newFileName), ".zip");
                // When zipping, all content goes to a same-named folder under the viewing folder,
                // which ZipBackup later packs and removes.
                newFileName = Path.Combine(FoldersManager.ViewingFolderPath,
                                           Path.Combine(folderName, Path.GetFileName(oldFileName)));
                zipup = true;
            }

            // Each step checks its own option and returns early when it is off, so any combination
            // of options, including none, passes through this sequence.
            BackupMultimedia();
            BackupReports();
            BackupGedcom();
            BackupPlaces();
            BackupFamilyx();

            var openAfterSave = OpenAfterSave.IsChecked;

            // With zipping, the folder opened afterwards is the one holding the zip, since the
            // staging folder no longer exists at this point.
            if (zipup)
            {
                ZipBackup(backupFileName);

                if (openAfterSave.HasValue && openAfterSave.Value)
                {
                    ProcessHelper.StartProcess(Path.GetDirectoryName(backupFileName));
                }
            }
            else if (openAfterSave.HasValue && openAfterSave.Value)
            {
                ProcessHelper.StartProcess(Path.GetDirectoryName(newFileName));
            }

            ApplicationViewManager.Instance.ShowDiagramView();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // Choosing Browse selects the folder destination even if the user cancels the folder
            // picker, in which case the previous path text is kept.
            Folder.IsChecked = true;

            var filename = FileDialog.ShowFolderBrowserDialog(true);

            if (!String.IsNullOrWhiteSpace(filename))
            {
                FileName.Text = filename;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var showPasswordKey = Password.IsChecked;

            // The password check applies only when the Password option is ticked; on a mismatch
            // both markers are shown and the view stays on the location step.
            if (showPasswordKey.HasValue && showPasswordKey.Value &&
                !FileEncryption.ArePasswordsEqual(NewPassword.SecurePassword,
                                                  Confirmation.SecurePassword))
            {
                key1.Visibility = Visibility.Visible;
                key2.Visibility = Visibility.Visible;
                return;
            }

            key1.Visibility = Visibility.Collapsed;
            key2.Visibility = Visibility.Collapsed;

            // The user moves to the options step only with a ticked USB option that has a selected
            // drive, or a ticked Folder option with a non-empty path.
            if (USB.IsChecked != true || USBList.SelectedItem == null)
            {
                if (Folder.IsChecked != true || String.IsNullOrWhiteSpace(FileName.Text))
                {
                    return;
                }
            }

            BackupViewManager.Instance.CurrentView = BackupViewManager.BackupView.BackupOptions;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void USBList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // F5 rebuilds the drive list by hand, which matters when a drive became ready
                // without a device-change message reaching the hook.
                LoadUsbDisks();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The visibility event fires both when the control is shown and when it is hidden, so
            // the reset runs only while the application is in its backup view.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Backup)
            {
                Reset();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void USBList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool temp = preventUSBselection;
            if (!temp)
            {
                // Picking a drive in the list implies the USB destination, unless the selection
                // change came from USB_Unchecked clearing it.
                USB.IsChecked = true;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void USB_Unchecked(object sender, RoutedEventArgs e)
        {
            // Without the flag, setting SelectedItem to null would raise SelectionChanged and tick
            // USB again straight after it was unticked.
            preventUSBselection = true;
            USBList.SelectedItem = null;
            preventUSBselection = false;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void USB_Checked(object sender, RoutedEventArgs e)
        {
            var items = USBList.Items;
            if (items.Count > 0)
            {
                // Ticking USB preselects the first drive so the destination is complete, and the
                // resulting SelectionChanged only re-ticks an option that is already ticked.
                USBList.SelectedIndex = 0;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void CompressFile_Unchecked(object sender, RoutedEventArgs e)
        {
            // A password applies only to the zip, so turning compression off also turns the
            // password option off.
            Password.IsChecked = false;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // check if it's a usb device event.
            if (msg == WM_DEVICECHANGE)
            {
                LoadUsbDisks();
            }
            
            // Returning zero without setting handled lets the message continue to any other
            // handlers.
            return IntPtr.Zero;
        }

        #endregion

        #region Event Handler Related Methods

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            BackupViewManager.Instance.CurrentView = BackupViewManager.BackupView.BackupLocation;

            // The drive scan is skipped while the control is hidden, and Reset runs again when it
            // becomes visible during the backup view.
            if (IsVisible)
            {
                LoadUsbDisks();
            }

            Folder.IsChecked = true;

            oldFileName = String.Empty;
            newFileName = String.Empty;
            driveLetter = String.Empty;
            htmlfilepath = String.Empty;
            zipup = false;

            NewPassword.Password = String.Empty;
            Confirmation.Password = String.Empty;

            // Unticking compression also unticks Password through CompressFile_Unchecked, provided
            // the box was ticked before.
            CompressFile.IsChecked = false;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void LoadUsbDisks()
        {
            var usbList = new List<String>();

            try
            {
                // The list is cleared before the scan, so if DriveInfo throws partway through, the
                // empty catch below leaves only the drives added before the failure.
                USBList.Items.Clear();

                foreach (
                    var driveInfo in DriveInfo.GetDrives().Where(driveInfo => driveInfo.DriveType == DriveType.Removable))
                {
                    // Removable drives with no media, such as an empty card reader, report not
                    // ready, and reading their label or free space would throw, so they are
                    // skipped.
                    if (!driveInfo.IsReady) continue;

                    var name = driveInfo.Name;
                    var volumeLabel = driveInfo.VolumeLabel;

                    if (String.IsNullOrWhiteSpace(volumeLabel))
                    {
                        volumeLabel = String.Empty;
                    }

                    var freeSpace = FoldersManager.ConvertBytesToUnit(driveInfo.TotalFreeSpace);

                    // The entry ends in "(name)", where name is the root such as "E:\";
                    // SaveButton_Click relies on that layout to recover the drive letter.
                    usbList.Add(String.Format("{0} - {1} ({2})", volumeLabel, freeSpace, name));
                }

                var usbItems = (from x in usbList where x != null && x.Length > 0 select x).ToArray();

                for (var i = 0; i < usbItems.Length; i++)
                {
                    var item = usbItems[i];
                    USBList.Items.Add(item);
                }
            }
            catch
            {
            }

        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ZipBackup(string zipFileName)
        {
            // newFileName points into the staging folder at this point, so its directory is the
            // folder holding all backup content for this run.
            var folderName = Path.GetDirectoryName(newFileName);
            
            using (var zipArchive = new ZipFile())
            {
                zipArchive.CompressionLevel = CompressionLevel.BestCompression;
                using (var ss = new SecureStringHelper(NewPassword.SecurePassword))
                {
                    var addPassword = Password.IsChecked;

                    // The password comes out of the SecureString only inside this using block, and
                    // is applied only when the Password option is ticked.
                    if (addPassword != null && addPassword.Value)
                    {
                        zipArchive.Password = ss.UnsecureString;
                    }

                    zipArchive.AddDirectory(folderName);

                    zipArchive.Save(zipFileName);
                }
            }

            // Removing the staging folder after a successful Save leaves the zip as the only copy
            // of the backup; if Save throws, these deletes are never reached.
            FoldersManager.TryDeleteFilesInDirectory(folderName, "*.mft", SearchOption.AllDirectories);

            FoldersManager.TryDeleteDirectory(folderName, true);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void BackupReports()
        {
            // These are nullable checkboxes, and each Value read below assumes the box is in a
            // true or false state.
            var familyReports = FamilyReports.IsChecked;
            var individualReports = IndividualReports.IsChecked;
            var generalReports = GeneralReports.IsChecked;

            if (!familyReports.Value && !individualReports.Value && !generalReports.Value)
            {
                return;
            }

            var reportsFolder = Path.Combine(Path.GetDirectoryName(newFileName), Res.Backup_Reports);
            htmlfilepath = Path.Combine(reportsFolder, Res.Backup_WebResourcesFolder);

            Directory.CreateDirectory(reportsFolder);
            Directory.CreateDirectory(htmlfilepath);

            // One options object is reused for every report, so SelectedFamily and SelectedPerson
            // keep their last values while the report type changes between calls.
            var options = new WebReportOptions();
            options.IsBackup = true;

            string reportName;

            if (FamilyReports.IsChecked.Value)
            {
                foreach (var family in Data.Instance.Families)
                {
                    options.SelectedFamily = family;
                    options.ReportType = WebReportType.Family;

                    // Including the family Id in the file name keeps reports apart when two
                    // families would give the same title and focus.
                    reportName = String.Concat(new[]
                                                   {
                                                       options.ReportTitle, " - ", options.ReportFocus, " (",
                                                       family.Id, ").html"
                                                   });
                    WebReport.CreateReport(options,
                                           Path.Combine(reportsFolder, FoldersManager.GetSafeFileName(reportName)));
                }
            }

            if (IndividualReports.IsChecked.Value)
            {
                foreach (var person in Data.Instance.People)
                {
                    options.SelectedPerson = person;
                    options.ReportType = WebReportType.Person;

                    reportName = String.Concat(new[]
                                                   {
                                                       options.ReportTitle, " - ", options.ReportFocus, " (",
                                                       person.Id, ").html"
                                                   });
                    WebReport.CreateReport(options,
                                           Path.Combine(reportsFolder, FoldersManager.GetSafeFileName(reportName)));

                    // Besides the person page, each person gets an ahnentafel and a timeline
                    // report, all named with the person's Id.
                    var personReportTypes = new List<WebReportType>
                                                {
                                                    WebReportType.Ahnentafel,
                                                    WebReportType.PersonTimeline
                                                };

                    foreach (var reportType in personReportTypes)
                    {
                        options.ReportType = reportType;

                        reportName = String.Concat(new[]
                                                       {
                                                           options.ReportTitle, " - ", options.ReportFocus, " (",
                                                           person.Id, ").html"
                                                       });
                        WebReport.CreateReport(options,
                                               Path.Combine(reportsFolder, FoldersManager.GetSafeFileName(reportName)));
                    }
                }
            }

            // An early return here is the end of the method when general reports are off, after
            // any family or person reports are written.
            if (!GeneralReports.IsChecked.Value)
            {
                return;
            }

            var generalReportTypes = new List<WebReportType>
                                         {
                                             WebReportType.MarriageList,
                                             WebReportType.People,
                                             WebReportType.Places,
                                             WebReportType.Timeline,
                                             WebReportType.Sources,
                                             WebReportType.ToDoList,
                                             WebReportType.DistinctivePeople,
                                             WebReportType.Discrepancies,
                                             WebReportType.Birthdays
                                         };

            foreach (var reportType in generalReportTypes)
            {
                options.ReportType = reportType;

                // General reports cover the whole tree, so their names carry no Id and each report
                // type yields exactly one file.
                reportName = String.Concat(options.ReportTitle, " - ", options.ReportFocus, ".html");
                WebReport.CreateReport(options,
                                       Path.Combine(reportsFolder, FoldersManager.GetSafeFileName(reportName)));
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void BackupFamilyx()
        {
            var familyTree = FamilyTree.IsChecked;

            if (!familyTree.Value)
            {
                return;
            }

            // The family file is unlocked so it can be read for the copy, then locked again
            // afterwards; if Copy throws, the relock below is skipped.
            LockHandler.UnlockFile();

            // The folder may not exist yet if no earlier step wrote to it, and File.Copy needs its
            // target directory to exist.
            Directory.CreateDirectory(Path.GetDirectoryName(newFileName));
            // File.Copy without overwrite fails if the target exists, which the per-second
            // timestamp in the folder name makes unlikely.
            File.Copy(oldFileName, newFileName);

            LockHandler.LockFile(oldFileName);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void BackupMultimedia()
        {
            var exportPhotos = OptionPhotos.IsChecked.Value;
            var exportAttachments = OptionAttachments.IsChecked.Value;
            var exportAudioVideo = OptionAudioVideo.IsChecked.Value;
            var exportStories = OptionStories.IsChecked.Value;

            if (!exportPhotos && !exportAttachments && !exportAudioVideo && !exportStories)
            {
                return;
            }

            // The export writes into a multimedia subfolder of the backup folder, and its returned
            // path is stored in htmlfilepath.
            htmlfilepath = FileManager.ExportFiles(exportPhotos, exportStories, exportAttachments,
                                                   exportAudioVideo,
                                                   Path.GetDirectoryName(newFileName),
                                                   Res.Backup_MultimediaFolder);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void BackupGedcom()
        {
            var exportGedcom = ExportGedcom.IsChecked;

            if (!exportGedcom.Value)
            {
                return;
            }

            // The GEDCOM files take the family file's base name, so "Family.ft" gives
            // "Family_Gedcom_v5.5.1.txt" and two more files differing only in the version suffix.
            var backupFamilyXepriDb = Path.GetFileNameWithoutExtension(newFileName);
            var outputFolder = Path.Combine(Path.GetDirectoryName(newFileName), "GEDCOM");
            Directory.CreateDirectory(outputFolder);

            var exporter = new GedcomExport();

            var version = new Version(5, 5, 1);
            var output = backupFamilyXepriDb + "_Gedcom_v5.5.1.txt";
            // The same family is exported three times into one GEDCOM subfolder, once for each
            // version 5.5.1, 5.5.0 and 5.6.0, with an empty string and false in the same argument
            // positions each time.
            exporter.Export(Data.Instance.Family, Path.Combine(outputFolder, output), string.Empty, version,
                            false, "X111");

            var version550 = new Version(5, 5, 0);
            var output550 = backupFamilyXepriDb + "_Gedcom_v5.5.0.txt";
            exporter.Export(Data.Instance.Family, Path.Combine(outputFolder, output550), string.Empty, version550,
                            false, "X222");

            var version560 = new Version(5, 6, 0);
            var output560 = backupFamilyXepriDb + "_Gedcom_v5.6.0.txt";
            exporter.Export(Data.Instance.Family, Path.Combine(outputFolder, output560), string.Empty, version560,
                            false, "X333");
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void BackupPlaces()
        {
            var maps = Maps.IsChecked;

            if (!maps.Value)
            {
                return;
            }

            var backupFamilyXepriDb = Path.GetFileNameWithoutExtension(newFileName);
            // All four places reports go into one subfolder, named from the family file's base
            // name plus a localized suffix per report.
            var reportsFolder = Path.Combine(Path.GetDirectoryName(newFileName), Res.Backup_PlacesFolder);
            Directory.CreateDirectory(reportsFolder);

            var folderPath = Path.Combine(reportsFolder,
                                          backupFamilyXepriDb + " - " +
                                          Res.Backup_PlacesMovements +
                                          ".html");

            // Each call passes the full list of people with a different PlacesReportType, covering
            // movements, lifetimes, places with times and all places.
            PlacesReport.ExportPlaces(Data.Instance.People, folderPath, PlacesReportType.PeopleMovements);

            var folderPath4 = Path.Combine(reportsFolder,
                                          backupFamilyXepriDb + " - " +
                                          Res.Backup_PlacesLifetime +
                                          ".html");

            PlacesReport.ExportPlaces(Data.Instance.People, folderPath4, PlacesReportType.Lifetimes);

            var folderPath3 = Path.Combine(reportsFolder,
                                          backupFamilyXepriDb + " - " +
                                          Res.Backup_PlacesTimes +
                                          ".html");

            PlacesReport.ExportPlaces(Data.Instance.People, folderPath3, PlacesReportType.PlacesWithTimes);

            var folderPath2 = Path.Combine(reportsFolder,
                                          backupFamilyXepriDb + " - " +
                                          Res.Backup_PlacesAll +
                                          ".html");

            PlacesReport.ExportPlaces(Data.Instance.People, folderPath2, PlacesReportType.Places);
        }
        #endregion
    }    // UserControl
}    // namespace

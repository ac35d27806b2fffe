/*
 * Code-behind for the application's main window: it routes menu, keyboard and taskbar commands to
 * shared managers, mostly by setting `ApplicationViewManager.Instance.CurrentView` or by calling
 * `FileManager`. The constructor subscribes to person-data events, an ambient light sensor and
 * flow-direction changes, so the window follows the current person, theme brightness and text
 * direction. Closing goes through a save prompt. When the user chooses to save, the close is
 * cancelled and resumed later by an `AfterSave` callback, which sets `forcedClose` so the next
 * `OnClosing` skips the prompt. A holding screen is drawn on its own STA thread through a
 * `HostVisual`, and `ProcessCommandLine` turns a startup loading mode into opening, creating or
 * importing a family file.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using Telvozo.MyFamilyTreeLocalization;
using MessageBox;
using Telvozo.MyFamilyTree.Properties;
using Microsoft.WindowsAPICodePack.Sensors;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class MainWindow
    {

        #region Fields

        /// <summary>
        /// Helper for the ambient light sensor. Its `Value.Intensity` is read each time the sensor
        /// reports a change and passed on to the theme manager.
        /// </summary>
        private readonly SensorHelper<AmbientLightSensor, LuminousIntensity> _lightSensor;

        /// <summary>
        /// Set only by `CloseApp` so that the next `OnClosing` skips the save prompt. The forced
        /// branch of `OnClosing` clears it again, so a later close prompts as usual.
        /// </summary>
        private bool forcedClose;

        /// <summary>
        /// Shared by every `CreateHoldingScreen` call and created unsignalled. Being auto-reset,
        /// each `Set` from a worker thread releases exactly one waiting `WaitOne`, after which the
        /// event is unsignalled again.
        /// </summary>
        private static readonly AutoResetEvent ResetEvent = new AutoResetEvent(false);

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Exposes the same OS check that `SoundRecorder` and `SnippingTool` use, as a static
        /// property.
        /// </summary>
        public static bool IsWindowsVista => OSInfo.RunningOnVista;

        /// <summary>
        /// `InitializeComponent` runs first, so that named elements such as `MainContent` and the
        /// chart controls exist before any handler that uses them can fire. The sensor helper is
        /// initialized before its `PropertyChanged` is hooked.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
            Data.Instance.People.EveryoneDeleted += PeopleEveryoneDeleted;
            _lightSensor = new SensorHelper<AmbientLightSensor, LuminousIntensity>();
            _lightSensor.Initialize();
            _lightSensor.PropertyChanged += LightSensorPropertyChanged;
            LocalizationManager.FlowDirectionChanged += LocalizationManager_FlowDirectionChanged;
        }

        #endregion

        #region Methods

        // create a visual holding screen which is hosted in the current window
        private static HostVisual CreateHoldingScreen()
        {
            // The `HostVisual` is created on the UI thread and returned to it. Its content is
            // supplied by the worker thread started below.
            var hostVisual = new HostVisual();
            // create a holding screen in a separate thread (it needs to have its own dispatcher)
            var thread = new Thread(HoldingScreenWorkerThread)
            {
                IsBackground = true
            };
            // WPF needs a single-threaded apartment on any thread that runs a dispatcher.
            // `IsBackground` keeps this thread from holding the process open on exit.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(hostVisual);
            // Blocks the UI thread until the worker has built its presentation source on the host
            // visual. Only then is the visual returned and placed in the tree.
            ResetEvent.WaitOne();
            return hostVisual;
        }
        /// <summary>
        /// Runs on the dedicated thread. Every object created here belongs to this thread's
        /// dispatcher, not the UI thread's.
        /// </summary>
        private static void HoldingScreenWorkerThread(object arg)
        {
            var hostVisual = (HostVisual)arg;
            // Ties this thread's visual content to the `HostVisual` owned by the UI thread.
            var presentationSource = new VisualTargetPresentationSource(hostVisual);
            // The signal is raised before the `HoldingScreen` is built, so the UI thread resumes
            // without waiting for that content to be constructed.
            ResetEvent.Set();
            presentationSource.RootVisual = new HoldingScreen();
            // Pumps messages for the holding screen on this thread. The loop runs until this
            // thread's dispatcher is shut down or the background thread ends with the process.
            Dispatcher.Run();
        }
        /// <summary>
        /// Fires on every visibility change. If the current view is the holding screen, a new host
        /// visual and a new worker thread are created; otherwise the child is set to null, which
        /// removes the hosted content.
        /// </summary>
        private void HoldingScreen_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // whenever the holding screen becomes visible, create it on top of the MainWindow
            HoldingScreen.Child = ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.HoldingScreen ? CreateHoldingScreen() : null;
        }
        
        /// <summary>
        /// Copies the localization manager's current UI flow direction onto the window, so the
        /// whole window follows right-to-left changes.
        /// </summary>
        private void LocalizationManager_FlowDirectionChanged(object sender, EventArgs e)
        {
            FlowDirection = LocalizationManager.CurrentUIFlowDirection;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // At this point the window has a native handle but is not yet shown, so the placement
            // restored next takes effect before the first display.
            base.OnSourceInitialized(e);
            // restore the persisted window size, position and state
            WindowPlacementHelper.LoadWindowPlacementFromSettings(this, Settings.Default.WindowState);
        }
        /// <summary>
        /// Notifies bindings on `MaximumWindowsDimension` so that anything sized from the window is
        /// recomputed after a resize.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Data.Instance.Family.OnPropertyChanged("MaximumWindowsDimension");
        }
        /// <summary>
        /// A change such as maximizing or restoring is reported here as well as in the size
        /// handler, so the dimension is refreshed on both paths.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            Data.Instance.Family.OnPropertyChanged("MaximumWindowsDimension");
        }
        /// <summary>
        /// Three outcomes are possible. A forced close cleans up and closes at once. An in-progress
        /// action cancels the close silently. Otherwise placement and settings are saved and the
        /// user is prompted, with Yes resuming the close after the save through `CloseApp`.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // This is the second pass, triggered by `CloseApp` or by an application-wide forced
            // close. Temporary data is cleared and the window closes without prompting.
            if (forcedClose || App.ForcedClose)
            {
                forcedClose = false;
                FoldersManager.TemporaryDataFolderClearedEvent?.Invoke(null, null);
                FoldersManager.CleanUpTemporaryData();
                base.OnClosing(e);
                return;
            }
            // An action such as `Exporting`, set by `ExportMultimedia`, keeps the window open
            // until that action is reset to `None`.
            if (ApplicationViewManager.Instance.CurrentAction != ApplicationViewManager.ApplicationAction.None)
            {
                e.Cancel = true;
                return;
            }
            // Placement and settings are written before the prompt, so they are kept even when the
            // user then cancels the close.
            Settings.Default.WindowState = WindowPlacementHelper.SaveWindowPlacementToSettings(this);
            // persist the Settings
            Settings.Default.Save();
            // Marks the file manager as closing before the prompt, so a save or password view
            // started from the prompt can tell that it is part of a shutdown.
            FileManager.Status = FileManager.FileManagerStatus.Closing;
            // Subscribed before the prompt so that a save started from the prompt can trigger
            // CloseApp. The Cancel branch removes it again (so does a cancelled create-password
            // view), and the Yes branch leaves it in place until the save completes.
            FileManager.AfterSave(() => CloseApp(null, null));
            // An empty string is passed as the prompt argument.
            var messageBoxResult = FileManager.PromptToSave("");
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // This close is cancelled. Once the save finishes, the callback registered above
                // calls `CloseApp`, which closes the window again through the forced branch.
                e.Cancel = true;
            }
            else if (messageBoxResult == MessageBoxResult.Cancel)
            {
                // Drops the pending `AfterSave` callback, so a later unrelated save does not close
                // the window.
                FileManager.CancelSave();
                e.Cancel = true;
            }
            else if (messageBoxResult == MessageBoxResult.No)
            {
                // Without saving, subscribers are told the temporary folder is being cleared. The
                // status is then reset and temporary data deleted before the base close proceeds.
                if (FoldersManager.TemporaryDataFolderClearedEvent != null)
                {
                    FoldersManager.TemporaryDataFolderClearedEvent(null, null);
                }
                FileManager.Status = FileManager.FileManagerStatus.None;
                FoldersManager.CleanUpTemporaryData();
                base.OnClosing(e);
            }
        }
        /// <summary>
        /// Runs when a save started from the closing prompt completes. It cleans up temporary data,
        /// then closes with `forcedClose` set, so `OnClosing` takes the forced branch and runs the
        /// same cleanup a second time.
        /// </summary>
        private void CloseApp(object sender, EventArgs e)
        {
            if (FoldersManager.TemporaryDataFolderClearedEvent != null)
            {
                FoldersManager.TemporaryDataFolderClearedEvent(null, null);
            }
            FoldersManager.CleanUpTemporaryData();
            forcedClose = true;
            Close();
        }

        #region Sensors Logic
        /// <summary>
        /// Sensor notifications are marshalled onto the window's dispatcher. `Value` is read when
        /// the queued action runs, not when the event fires. The cast truncates, so an intensity of
        /// 123.9 becomes 123.
        /// </summary>
        private void LightSensorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => ThemeManager.AdjustThemeForCurrentLightLevel((int) _lightSensor.Value.Intensity)));
        }
        #endregion

        #region Event Handlers (Data)

        /// <summary>
        /// When every person has been deleted, the welcome view is shown instead of an empty chart.
        /// </summary>
        private static void PeopleEveryoneDeleted(object sender, EventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
        }

        /// <summary>
        /// The window's data context follows the current person, so bindings in the window show
        /// whoever is selected.
        /// </summary>
        private void PeopleOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            DataContext = Data.Instance.People.Current;
        }

        #endregion

        #region Event Handlers

        #region File Menu

        /// <summary>
        /// Most menu handlers either delegate to `FileManager` or set a view on
        /// `ApplicationViewManager`. What is then displayed is decided by that view manager.
        /// </summary>
        private void NewFamily(object sender, RoutedEventArgs e) => FileManager.New();

        private void OpenFamily(object sender, RoutedEventArgs e) => FileManager.OpenFamily();

        private void ImportGedcom(object sender, EventArgs e) => FileManager.ImportGedcom();

        private void Merge(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Merge;

        private void SaveFamily(object sender, RoutedEventArgs e) => FileManager.Save();

        private void SaveFamilyAs(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.SaveAs;

        private void Reports(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Reports;

        private void BackupShare(object sender, RoutedEventArgs e) => FileManager.Backup();

        private void ExportGedcom(object sender, EventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.ExportGedcom;

        /// <summary>
        /// The `Exporting` action is set before the view changes. While that action is active,
        /// `OnClosing` refuses to close the window.
        /// </summary>
        private void ExportMultimedia(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.ExtractMultimedia;
        }

        /// <summary>
        /// The protection sub-view is chosen first, so the protection view opens on the
        /// add-protection page.
        /// </summary>
        private void ProtectFile(object sender, RoutedEventArgs e)
        {
            ProtectionPasswordViewManager.Instance.CurrentView = ProtectionPasswordViewManager.ProtectionPasswordView.AddProtection;
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Protection;
        }

        /// <summary>
        /// Same screen as `ProtectFile`, but set to the remove-protection page.
        /// </summary>
        private void UnprotectFile(object sender, RoutedEventArgs e)
        {
            ProtectionPasswordViewManager.Instance.CurrentView = ProtectionPasswordViewManager.ProtectionPasswordView.RemoveProtection;
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Protection;
        }

        /// <summary>
        /// Selects the change-password page of the password view before showing that view.
        /// </summary>
        private void ChangePassword(object sender, RoutedEventArgs e)
        {
            PasswordViewManager.Instance.CurrentView = PasswordViewManager.PasswordView.ChangePassword;
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Password;
        }

        private void FileProperties(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FileProperties;

        /// <summary>
        /// The file path comes from the menu item's `CommandParameter`. If it is null, the click is
        /// ignored and left unhandled.
        /// </summary>
        private void OpenRecentFile(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem) sender;
            if (menuItem.CommandParameter == null) return;
            var fileName = menuItem.CommandParameter as string;
            // Marks the routed click as handled, so it does not bubble on to the parent menu
            // items.
            e.Handled = true;
            if (File.Exists(fileName))
            {
                FileManager.OpenFile(fileName);
            }
            else
            {
                // Only the file name, not the full path, is inserted into the localized message.
                MessageBox.WPFMessageBox.Show(string.Format(CultureInfo.CurrentCulture, MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_TheFileHasBeenDeletedOrMoved, Path.GetFileName(fileName)), MyFamilyTreeLocalization.Properties.Resources.MessageBoxes_ProblemWithShortcut, MessageBoxButton.OK, MessageBoxImage.None);
                // A file that no longer exists is also removed from the recent-files list, so the
                // entry does not show up again.
                RecentFilesManager.Instance.RemoveRecentFile(fileName, true);
            }
        }

        private void ClearRecentFiles(object sender, RoutedEventArgs e) => RecentFilesManager.Instance.ClearRecentFilesList(true);

        private void CloseFamily(object sender, RoutedEventArgs e) => FileManager.Close();

        /// <summary>
        /// Goes through `Close`, so the same prompt-and-save flow in `OnClosing` applies as for the
        /// window's close button.
        /// </summary>
        private void Exit(object sender, RoutedEventArgs e) => Close();

        #endregion

        #region View Menu
        /// <summary>
        /// The chart view is selected first, then the ancestors chart within it.
        /// </summary>
        private void AncestorsChart(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            ChartViewManager.Instance.CurrentView = ChartViewManager.ChartView.AncestorsChart;
        }

        private void DiagramChart(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            ChartViewManager.Instance.CurrentView = ChartViewManager.ChartView.FamilyChart;
        }

        private void Places(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Places;

        private void Sources(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Sources;

        private void FamilyStatistics(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyStatistics;

        private void FamilyTimeline(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyTimeline;

        private void FamilyPhotos(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyPhotosView;

        private void FamilyAudioVideo(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyAudioVideoView;

        private void FamilyAttachments(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyAttachmentView;

        private void FamilyStories(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyStoryView;

        private void FamilyData(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FamilyData;

        private void PersonEvents(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonEvent;

        private void PersonLDSEvents(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonLDSEvent;

        /// <summary>
        /// Person details, genetics and relationships are all shown inside the chart view, each as
        /// a different page of `DetailsViewManager`.
        /// </summary>
        private void PersonDetails(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Edit;
        }

        private void PersonAudioVideo(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonAudioAndVideoView;

        private void PersonGenetics(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditGenetics;
        }

        private void PersonAttachments(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonAttachmentsView;

        private void PersonPhotoAndStory(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonPhotosAndStoryView;

        private void PersonRelationships(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Chart;
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationships;
        }

        #endregion

        #region Tools Menu

        private void DateCalculator(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.DateCalculator;

        private void SoundexCalculator(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.SoundexCalculator;

        private void RelationshipCalculator(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.RelationshipCalculator;

        private void PhotoCapture(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PhotoCapture;

        /// <summary>
        /// The Vista check is tested first, and the XP tool is started only when it fails. When
        /// neither check holds, nothing is launched.
        /// </summary>
        private void SoundRecorder(object sender, RoutedEventArgs e)
        {
            if (OSInfo.RunningOnVista)
            {
                ProcessHelper.StartWindowsProcess("SoundRecorder.exe");
            }
            else if (OSInfo.RunningOnXP)
            {
                ProcessHelper.StartProcess("sndrec32.exe");
            }
        }

        /// <summary>
        /// The snipping tool is launched only when the Vista check passes; otherwise the click does
        /// nothing.
        /// </summary>
        private void SnippingTool(object sender, RoutedEventArgs e)
        {
            if (OSInfo.RunningOnVista)
            {
                ProcessHelper.StartWindowsProcess("SnippingTool.exe");
            }
        }

        private void OnScreenKeyboard(object sender, RoutedEventArgs e) => ProcessHelper.StartWindowsProcess("osk.exe");

        private void CharacterMap(object sender, RoutedEventArgs e) => ProcessHelper.StartWindowsProcess("charmap.exe");

        private void FindAndReplace(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.FindReplace;

        #endregion

        #region Edit Menu

        private void Options(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Options;

        private void Tasks(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Tasks;

        private void OnThisDay(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.OnThisDay;

        /// <summary>
        /// The theme file path comes from `CommandParameter`. The load is queued on the dispatcher
        /// rather than run inside the click handler.
        /// </summary>
        private void ChangeTheme(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem) sender;
            if (menuItem.CommandParameter == null) return;
            var file = menuItem.CommandParameter as string;
            Dispatcher.BeginInvoke(new Action(() => ThemeManager.LoadTheme(file)));
            e.Handled = true;
        }

        #endregion

        #region Help Menu

        private void About(object sender, RoutedEventArgs e) => ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.About;

        /// <summary>
        /// Each help-menu link is opened through `InternetHelper.SearchWeb` with a fixed address.
        /// </summary>
        private void Samples(object sender, RoutedEventArgs e) => InternetHelper.SearchWeb("https://www.maker.example/samples");

        private void ContactSupport(object sender, RoutedEventArgs e) => InternetHelper.SearchWeb("https://www.maker.example/contact");

        private void Help(object sender, RoutedEventArgs e) => InternetHelper.SearchWeb("https://www.maker.example/help");

        private void CheckForUpdates(object sender, RoutedEventArgs e) => UpdateManager.ManualCheckForUpdates();

        #endregion

        #region Keyboard

        /// <summary>
        /// Ctrl+D is tested before the menu's enabled state, so it works while `MainMenu` is
        /// disabled. The other shortcuts do not. Modifiers must equal Control exactly, so
        /// Ctrl+Shift+D does not match.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+D switches the dyslexia friendly font, even while the menu is disabled
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.D)
            {
                e.Handled = true;
                ThemeManager.ToggleDyslexicFont();
                return;
            }
            // While the main menu is disabled, every shortcut below is ignored, including F1 and
            // F11.
            if (!MainMenu.IsEnabled) return;
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    // The key is marked handled even for a protected family, where export is then
                    // skipped silently.
                    case Key.E:
                        e.Handled = true;
                        if (!Data.Instance.Family.IsProtected)
                        {
                            ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.ExportGedcom;
                        }
                        break;
                    case Key.I:
                        e.Handled = true;
                        FileManager.ImportGedcom();
                        break;
                    case Key.N:
                        e.Handled = true;
                        FileManager.New();
                        break;
                    case Key.O:
                        e.Handled = true;
                        FileManager.OpenFamily();
                        break;
                    // Printing depends on the current view: the family or ancestors chart, or the
                    // statistics view. In any other view Ctrl+P is consumed and does nothing.
                    case Key.P:
                        e.Handled = true;
                        var currentView = ApplicationViewManager.Instance.CurrentView;
                        if (currentView == ApplicationViewManager.ApplicationView.Chart)
                        {
                            if (ChartViewManager.Instance.CurrentView == ChartViewManager.ChartView.FamilyChart)
                            {
                                FamilyChartControl.Print();
                            }
                            else if (ChartViewManager.Instance.CurrentView == ChartViewManager.ChartView.AncestorsChart)
                            {
                                AncestorsChartControl.Print();
                            }
                        }
                        else if (currentView == ApplicationViewManager.ApplicationView.FamilyStatistics)
                        {
                            FamilyStatisticsControl.Print();
                        }
                        break;
                    // Save is blocked for a protected family, but Ctrl+S is still consumed.
                    case Key.S:
                        e.Handled = true;
                        if (!Data.Instance.Family.IsProtected)
                        {
                            FileManager.Save();
                        }
                        break;
                }
            }
            else if (e.Key == Key.F1)
            {
                // Reuses the Help menu handler, which ignores its arguments. F1 is not marked
                // handled.
                Help(sender, null);
            }
            else if (e.Key == Key.F11 && ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Chart)
            {
                // F11 works only in the chart view. It flips the persisted full-screen setting and
                // tells both chart controls to refresh. The border is removed only if the window
                // is already maximized; otherwise only the setting changes.
                Settings.Default.Chart_FullScreenMode = !Settings.Default.Chart_FullScreenMode;
                FamilyChartControl.OnPropertyChanged("FullScreenMode");
                AncestorsChartControl.OnPropertyChanged("FullScreenMode");
                if (WindowState == WindowState.Maximized)
                {
                    WindowStyle = Settings.Default.Chart_FullScreenMode ? WindowStyle.None : WindowStyle.SingleBorderWindow;
                }
            }
        }

        #endregion

        #region Taskbar

        /// <summary>
        /// Taskbar thumbnail buttons forward to `TaskBarManager` with null arguments.
        /// </summary>
        private void Play(object sender, EventArgs e) => TaskBarManager.PlayButton_ClickEvent(null, null);

        private void Pause(object sender, EventArgs e) => TaskBarManager.PauseButton_ClickEvent(null, null);

        /// <summary>
        /// This overload takes `EventArgs` rather than `RoutedEventArgs`. It toggles the theme on
        /// the dispatcher instead of loading a chosen theme file.
        /// </summary>
        private void ChangeTheme(object sender, EventArgs e) => Dispatcher.BeginInvoke(new Action(ThemeManager.ToggleTheme));

        #endregion

        #endregion

        /// <summary>
        /// Applies a startup loading mode. It decides whether to reveal the main controls, leaves
        /// full-screen mode, and returns early if the requested file is already open. When
        /// processing is allowed, it dispatches on the mode. After a Yes to the save prompt, the
        /// method re-runs itself once the save completes.
        /// </summary>
        internal void ProcessCommandLine(ApplicationLoadingMode loadingMode, string fileToLoad)
        {
            var showWelcome = false;
            // The welcome screen is shown only in Normal mode when auto-loading is off or the
            // recent list is empty. Every other mode reveals the main controls at once.
            if (loadingMode == ApplicationLoadingMode.Normal && (!Settings.Default.LoadMostRecentFileAtStartup || RecentFilesManager.Instance.IsRecentFilesListEmpty))
            {
                showWelcome = true;
            }
            if (!showWelcome)
            {
                ShowMainControls();
            }
            // leave full screen mode
            if (WindowState == WindowState.Minimized)
            {
                // A minimized window is restored, so the newly loaded content is visible.
                WindowState = WindowState.Normal;
            }
            WindowStyle = WindowStyle.SingleBorderWindow;
            Settings.Default.Chart_FullScreenMode = false;
            FamilyChartControl.OnPropertyChanged("FullScreenMode");
            AncestorsChartControl.OnPropertyChanged("FullScreenMode");
            // the requested file is already open
            if (!string.IsNullOrWhiteSpace(Data.Instance.Family.FullyQualifiedFileName) && !string.IsNullOrWhiteSpace(fileToLoad) && Data.Instance.Family.FullyQualifiedFileName == fileToLoad && loadingMode == ApplicationLoadingMode.LoadFile)
            {
                // The path comparison is an exact, case-sensitive string match, so two spellings
                // of the same path that differ only in case do not count as open. When the paths
                // match, the existing window is simply brought forward.
                Activate();
                return;
            }
            // When the view manager does not allow command-line processing, nothing is loaded,
            // although the full-screen reset above has already been applied.
            if (!ApplicationViewManager.Instance.CanProcessCommandline) return;
            switch (loadingMode)
            {
                case ApplicationLoadingMode.CreateNewFamily:
                    FileManager.New();
                    break;
                case ApplicationLoadingMode.ShowOpenDialog:
                    FileManager.OpenFamily();
                    break;
                case ApplicationLoadingMode.ShowImportDialog:
                    FileManager.ImportGedcom();
                    break;
                case ApplicationLoadingMode.Normal:
                    // `RecentFiles[0]`, the first entry in the list, is opened. The welcome branch
                    // otherwise mirrors the `showWelcome` decision made above.
                    if (Settings.Default.LoadMostRecentFileAtStartup && !RecentFilesManager.Instance.IsRecentFilesListEmpty)
                    {
                        FileManager.OpenFile(RecentFilesManager.Instance.RecentFiles[0]);
                    }
                    else
                    {
                        ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.Welcome;
                        ShowMainControls();
                    }
                    break;
                case ApplicationLoadingMode.LoadFile:
                    // If the user cancels the save prompt, the requested file is not loaded. After
                    // Yes it is loaded once the save has finished.
                    MessageBoxResult result = FileManager.PromptToSave("");
                    // A cancelled prompt leaves the current family open, and the requested file is
                    // not loaded.
                    if (result == MessageBoxResult.Cancel) return;
                    if (result == MessageBoxResult.Yes)
                    {
                        // Once the save has finished, the whole method runs again with the same
                        // arguments, repeating every step including the already-open check and the
                        // save prompt.
                        FileManager.AfterSave(() => ProcessCommandLine(loadingMode, fileToLoad));
                        return;
                    }
                    // A file with a `.ged` extension is imported rather than opened. Every other
                    // file goes to `OpenFile`.
                    if (FileExtensions.FileHasExtension(fileToLoad, ".ged"))
                    {
                        FileManager.ImportGedcom(fileToLoad, null);
                    }
                    else
                    {
                        FileManager.OpenFile(fileToLoad);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only a collapsed `MainContent` is made visible. A `Hidden` value is left as it is.
        /// </summary>
        private void ShowMainControls()
        {
            if (MainContent.Visibility == Visibility.Collapsed)
            {
                MainContent.Visibility = Visibility.Visible;
            }
        }

        #endregion
    }
}

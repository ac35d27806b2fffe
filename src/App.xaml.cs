using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Runtime.Remoting;
using System.Diagnostics;

using Microsoft.Shell;

using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Main application class
	/// </summary>
	public partial class App : Application, ISingleInstanceApp
	{
		/// <summary>
		/// Gets or sets the mode which defines the startup behavior.
		/// </summary>
		private static ApplicationLoadingMode _loadingMode;

		/// <summary>
		/// Gets or sets the file to load on startup.
		/// </summary>
		private static string _fileToLoad;

		/// <summary>
		/// Holds the command switch (e.g. --import)
		/// </summary>
		private static string _commandSwitch;

		/// <summary>
		/// Holds the command argument (e.g. c:\temp\file.mtiz)
		/// </summary>
		private static string _commandArgs;

		/// <summary>
		/// Main entry point
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			if (OSInfo.RunningOnXP && App.SingleInstanceApp.InitializeAsFirstInstance())
			{
				// Main's args do not include the executable path, so the switch is args[0];
				// missing entries become empty strings.
				_commandSwitch = args.Length >= 1 ? args[0] : string.Empty;
				_commandArgs = args.Length >= 2 ? args[1] : string.Empty;

				App app = new App();
				app.InitializeComponent(); app.Run();

				SingleInstanceApp.Cleanup();
			}
		}

		/// <summary>
		/// Process the commandLineData of the subsequent running instance which exited as fast as possible
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public bool SignalExternalCommandLineArgs(IList<string> args)
		{
			// Unlike Main's args, this list starts with the second instance's executable path, so
			// the switch is at index 1 and its argument at index 2.
			_commandSwitch = args.Count >= 2 ? args[1] : string.Empty;
			_commandArgs = args.Count >= 3 ? args[2] : string.Empty;

			// handle command-line arguments of second Instance
			ProcessCommandLineArgument();

			return true;
		}

		/// <summary>
		/// True if the application is shut down because of an unhandled exception.
		/// It is not otherwise closed/shut down.
		/// </summary>
		public static bool ForcedClose { get; set; }

		/// <summary>
		/// Main application startup
		/// </summary>
		/// <param name="e"></param>
		protected override void OnStartup(StartupEventArgs e)
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;

			// setup loading of language assemblies
			currentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
			// Both handlers are registered before anything else in startup so that language
			// assemblies loaded later are caught.
			currentDomain.AssemblyResolve += new ResolveEventHandler(LoadFromSameFolder);

			SetupLogging();

			SetupFramerate();

			// display the splash screen
			ShowSplashScreen();

			// clean up folders
			FoldersManager.CleanUpRedundantTemporaryData();

			// load settings
			SettingsManager.LoadUserSettings();

			// The theme is loaded after the user settings because its name comes from them.
			ThemeManager.LoadTheme(Telvozo.MyFamilyTree.Properties.Settings.Default.AppTheme);

			LocalizationManager.LoadLanguageResources();

			// create the main window
			MainWindow = new MainWindow();

			// On the first run the window opens centred on screen.
			if (Telvozo.MyFamilyTree.Properties.Settings.Default.FirstRun)
			{
				MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}

			// localize special urls
			LocalizationManager.LoadLanguageCustomizations();

			MainWindow.Show();

			CloseSplashScreen();

			// Runs after the main window is shown so its date pickers exist when localized.
			DatePickerLocalizationHelper.LocalizeDatePickers();

			// create jumplist if present
			TaskBarManager.InitializeTaskBar();

			// handle command-line arguments of first instance
			ProcessCommandLineArgument();

			// Runs after command-line processing and before the update checks.
			SettingsManager.SettingsOnFirstRun();

			// check for updates to the program and language
			UpdateManager.CheckForProgramUpdate();
			UpdateManager.CheckForLanguageUpdate();

			// The base handler is called last, after the main window has been set up.
			base.OnStartup(e);
		}

		#region Split Deployment

		/// <summary>
		/// Loads assemblies located in the same folder as the application; language resources are loaded from a sub folder per culture.
		/// </summary>
		private static Assembly LoadFromSameFolder(object sender, ResolveEventArgs args)
		{
			string folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			// generate expected filename
			AssemblyName assemblyName = new AssemblyName(args.Name);
			// Other assemblies are expected as <name>.dll directly in the executable's folder.
			string filePath = Path.Combine(folderPath, assemblyName.Name + ".dll");

			// language resources are stored per culture
			if (assemblyName.Name == "MyFamilyTreeLocalization.resources")
			{
				// Example: culture "de-DE" resolves to
				// Languages\de-DE\MyFamilyTreeLocalization.resources.dll next to the executable.
				filePath = Path.Combine(folderPath, "Languages");
				filePath = Path.Combine(filePath, assemblyName.CultureInfo.TextInfo.CultureName);
				filePath = Path.Combine(filePath, assemblyName.Name + ".dll");
			}

			// check if file exists and try load it from the given folder path
			if (File.Exists(filePath))
			{
				return Assembly.LoadFrom(filePath);
			}

			// Returning null lets the runtime report the load failure as it normally would.
			return null;
		}

		/// <summary>
		/// Assembly is loaded; checks to see whether it is one of our custom languages, and if so, shuts down the application
		/// </summary>
		/// <param name="sender">the triggering AppDomain object</param>
		/// <param name="args">the load arguments</param>
		private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			// check to see whether a new language resource assembly has been discovered
			string assemblyName = args.LoadedAssembly.FullName;
			if (assemblyName.StartsWith("MyFamilyTreeLocalization."))
			{
				Application.Current.Shutdown(4);
			}
		}

		/// <summary>
		/// Shows the splash screen.
		/// </summary>
		private static void ShowSplashScreen()
		{
			CustomSplashScreen customSplashScreen = new CustomSplashScreen();
			bool showSplashScreen = true;

			// Reading settings can throw, for example when the settings file cannot be read. In
			// that case the splash screen is still shown.
			try
			{
				showSplashScreen = Telvozo.MyFamilyTree.Properties.Settings.Default.ShowSplashScreen;
			}
			catch { }

			if (showSplashScreen)
			{
				customSplashScreen.Show();
			}
		}

		/// <summary>
		/// Closes the splash screen.
		/// </summary>
		private static void CloseSplashScreen()
		{
			// Splash screens are found among the open windows because ShowSplashScreen keeps no
			// reference to them. Each one is faded out by its own storyboard rather than closed
			// here.
			foreach (CustomSplashScreen customSplashScreen in Current.Windows.OfType<CustomSplashScreen>())
			{
				customSplashScreen.SplashScreenFade.Begin();
			}
		}

		/// <summary>
		/// Processes the commandLineData of the application
		/// </summary>
		public static void ProcessCommandLineArgument()
		{
			const string switchPrefix = "--";
			const string switchNone = switchPrefix + "none";
			const string switchNewFile = switchPrefix + "new";
			const string switchLoadFile = switchPrefix + "open";
			const string switchImportFile = switchPrefix + "import";

			// Blank or whitespace-only switches become null so they fall into the Normal case
			// below.
			if (string.IsNullOrWhiteSpace(_commandSwitch))
			{
				_commandSwitch = null;
			}

			switch (_commandSwitch)
			{
				case null:
				case switchNone:
					_loadingMode = ApplicationLoadingMode.Normal;
					break;
				case switchNewFile:
					_loadingMode = ApplicationLoadingMode.CreateNewFamily;
					break;
				case switchLoadFile:
					_loadingMode = ApplicationLoadingMode.ShowOpenDialog;
					break;
				case switchImportFile:
					_loadingMode = ApplicationLoadingMode.ShowImportDialog;
					break;
				// Any first argument that is not a known switch is treated as a path to a file to
				// open.
				default:
					_loadingMode = ApplicationLoadingMode.LoadFile;
					_fileToLoad = _commandSwitch;
					break;
			}

			// Only windows that already exist receive the mode. OnStartup therefore calls this
			// after MainWindow is created and shown.
			foreach (MainWindow mainWindow in Application.Current.Windows.OfType<MainWindow>())
			{
				mainWindow.ProcessCommandLine(_loadingMode, _fileToLoad);
			}
		}
		#endregion

		/// <summary>
		/// lowers the animation framerate according to the rendering tier of the graphics hardware
		/// </summary>
		private static void SetupFramerate()
		{
			const int RENDERING_TIER_1_CAP_FRAMERATE = 20;
			const int RENDERING_TIER_DEFAULT_FRAMERATE = 60;
			const int RENDERING_TIER_2_FRAMERATE = 40;

			if (!OSInfo.RunningOnVista)
			{
				// The high word of RenderCapability.Tier holds the rendering tier, 0 to 2.
				int renderingTier = RenderCapability.Tier >> 16;
				int fps = RENDERING_TIER_DEFAULT_FRAMERATE;

				// Tier 0 gives 20 fps and tier 1 gives 40 fps. Tier 2 keeps 60 fps, so no override
				// is applied.
				switch (renderingTier)
				{
					case 0:
						fps = RENDERING_TIER_1_CAP_FRAMERATE;
						break;
					case 1:
						fps = RENDERING_TIER_2_FRAMERATE;
						break;
				}

				if (fps < RENDERING_TIER_DEFAULT_FRAMERATE)
				{
					// This changes the default frame rate for every Timeline in the process. It
					// has to run before any animation is created.
					Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = fps });
				}
			}
		}

		/// <summary>
		/// activates handling of unhandled exceptions
		/// </summary>
		private void SetupLogging()
		{
			this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(LogDispatcherUnhandledException);
		}

		/// <summary>
		/// logs unhandled exceptions, attempts to save the current work, shuts down and restarts the application
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		static void LogDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			string unhandledExceptionMessage;
			string recoveredFileName = string.Empty, fileMessage;
			MessageBoxResult messageBoxResult;

			// A second unhandled exception while the dialog is open or shutdown is running is
			// swallowed. This avoids a second recovery save and dialog.
			if (ForcedClose)
			{
				// already shutting down
				e.Handled = true;
				return;
			}

			// Set before saving and showing the dialog, so any exception they raise hits the guard
			// above instead of recursing.
			ForcedClose = true;
			Telvozo.ErrorReporting.Alert.UnhandledExceptionReported = true;

			Logger.LogException(e.Exception);

			// save auto-recovery file
			AttemptToRecoverFile(out recoveredFileName, out fileMessage);

			if (Telvozo.MyFamilyTree.Properties.Settings.Default.EnableLogging)
			{
				unhandledExceptionMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n{1}\r\n\r\n{2}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_UnexpectedError + "\r\n", fileMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_EmailLog);
			}
			else
			{
				unhandledExceptionMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n{1}\r\n\r\n{2}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_UnexpectedError + "\r\n", fileMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_PleaseContactSupport);
			}

			messageBoxResult = MessageBox.WPFMessageBox.ShowClose(unhandledExceptionMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Error, MessageBoxButton.OKCancel, MessageBoxImage.Hand);

			e.Handled = true;
			Application.Current.Shutdown(4);

			// Cancel only shuts down. Any other button also opens the data folder and restarts.
			if (messageBoxResult != MessageBoxResult.Cancel)
			{
				// startup will detect existence of recovered file which will notify user
				RecoverApplication(recoveredFileName);
			}

			e.Handled = true;
		}

		/// <summary>
		/// opens the local data folder and starts the recovered file, or another instance of this application if there is none
		/// </summary>
		/// <param name="fileName">the recovered file name</param>
		private static void RecoverApplication(string fileName)
		{
			string currentProcess;

			ProcessHelper.StartProcess(FoldersManager.GetLocalApplicationDataPath(string.Empty));

			// When nothing was saved, recoveredFileName is empty, File.Exists returns false, and
			// the program itself is started instead.
			if (File.Exists(fileName))
			{
				ProcessHelper.StartProcess(fileName);
			}
			else
			{
				// Full path of the running executable, used to start a new copy.
				currentProcess = Process.GetCurrentProcess().MainModule.FileName;

				ProcessHelper.StartProcess(currentProcess);
			}
		}

		/// <summary>
		/// if the family contains people, then save the file to a local data folder under a unique name
		/// </summary>
		private static void AttemptToRecoverFile(out string recoveredFileName, out string fileMessage)
		{
			string baseFileName, folderPath, fileName;

			recoveredFileName = string.Empty;
			fileMessage = string.Empty;

			try
			{
				// An empty family is not saved, and both out values stay empty.
				if (Data.Instance.People.Count > 0)
				{
					baseFileName = Data.Instance.Family.FullyQualifiedFileName;
					baseFileName = Path.GetFileNameWithoutExtension(baseFileName);

					folderPath = Path.Combine(FoldersManager.GetLocalApplicationDataPath(string.Empty), "Recovery");

					// The Recovery subfolder may not exist yet, for example before the first
					// crash.
					if (!Directory.Exists(folderPath))
					{
						Directory.CreateDirectory(folderPath);
					}

					// For a family file "Smith.ftb" this gives "Smith.TEMP<encoded
					// guid>.recovered.ftb". The new GUID keeps names from repeated crashes from
					// colliding.
					fileName = string.Format("{0}.TEMP{1}{2}",
						baseFileName,
						GuidEncoder.Encode(Guid.NewGuid()),
						".recovered." + AllConstants.ZipFileExtension);

					recoveredFileName = Path.Combine(folderPath, fileName);

					Data.Instance.Family.Save(recoveredFileName, false);

					fileMessage = string.Format("{0}\r\n{1}", Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_AttemptedToSaveWork, recoveredFileName);
				}
			}
			catch { }
		}
		/// <summary>
		/// Version of the running program, as saved files carry it
		/// </summary>
		internal static string Version { get { return Vers.Instance.Version; } }

		/// <summary>
		/// Whether language packs beside the built-in language are installed
		/// </summary>
		internal static bool Globalization { get { return LocalizationManager.AvailableCultures.Count > 1; } }

		#region Support single instance application

		/// <summary>
		/// needed to support single instance application
		/// </summary>
		private static readonly SingleInstance<App> SingleInstanceApp = new SingleInstance<App>();
		#endregion
	}
}

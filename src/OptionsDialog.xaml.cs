/*
 * Shows and edits the application's user preferences (name order, short date format, surname
 * capitals, logging, photo compression, theme and UI language) and writes each change straight
 * into the two settings stores. The constructor copies stored values into the controls. It also
 * subscribes to theme and name-order change events so outside changes are mirrored in the combos.
 * The initializing and manualThemeChange flags separate selections made by code from selections
 * made by the user. This keeps the SelectionChanged handlers from writing back values they were
 * only told to display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telvozo.MyFamilyTreeLocalization;
using Telvozo.MyFamilyTreeLocalization.Properties;
using Telvozo.MyFamilyTree.Properties;
using Settings = Telvozo.MyFamilyTree.Properties.Settings;


namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Interaction logic for OptionsDialog.xaml
	/// </summary>
	public sealed partial class OptionsDialog : UserControl
	{
		public OptionsDialog()
		{
			InitializeComponent();

			// Binding to itself lets the XAML reach the static properties below, such as
			// AvailableCultures and DateTimeFormats.
			DataContext = this;
			ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
			LocalizationManager.NameOrderChanged += LocalizationManager_NameOrderChanged;

			// Name display options
			var nameFormat = Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption;
			// The index order here (0 FirstLast, 1 LastCommaFirst, 2 LastFirst) must match
			// FirstLastComboBox_SelectionChanged and the combo's item order. Any other value
			// leaves the selection untouched.
			switch (nameFormat)
			{
				case NameDisplayOption.FirstLast:
					FirstLastComboBox.SelectedIndex = 0;
					break;
				case NameDisplayOption.LastFirst:
					FirstLastComboBox.SelectedIndex = 2;
					break;
				case NameDisplayOption.LastCommaFirst:
					FirstLastComboBox.SelectedIndex = 1;
					break;
			}

			ShortDateFormatComboBox.SelectedIndex = Telvozo.MyFamilyTree.Properties.Settings.Default.ShortDateTimeFormatIndex;
			CapitalizeSurnamesCheckBox.IsChecked = Telvozo.MyFamilyTree.Properties.Settings.Default.CapitalizeSurnames;
			EnableLogging.IsChecked = Telvozo.MyFamilyTree.Properties.Settings.Default.EnableLogging;
			EnablePhotoCompressionCheckBox.IsChecked = Telvozo.MyFamilyTree.Properties.Settings.Default.EnablePhotoCompression;

			// Theme selection			
			switch (Telvozo.MyFamilyTree.Properties.Settings.Default.AppTheme)
			{
				// An empty AppTheme maps to entry 0, the same entry that
				// ThemeComboBox_SelectionChanged turns back into an empty theme name. An unknown
				// name leaves the combo's default selection.
				case "":
					ThemeComboBox.SelectedIndex = 0;
					break;
				case "Aero":
					ThemeComboBox.SelectedIndex = 1;
					break;
				case "AeroNormalColor":
					ThemeComboBox.SelectedIndex = 2;
					break;
				case "Royale":
					ThemeComboBox.SelectedIndex = 3;
					break;
				case "Classic":
					ThemeComboBox.SelectedIndex = 4;
					break;
				case "Luna.Homestead":
					ThemeComboBox.SelectedIndex = 5;
					break;
				case "Luna.Metallic":
					ThemeComboBox.SelectedIndex = 6;
					break;
				case "Luna.NormalColor":
					ThemeComboBox.SelectedIndex = 7;
					break;
			}
			// Cleared only after every control is set, so the SelectionChanged events raised by
			// the assignments above return early and do not rewrite settings.
			initializing = false;
		}

		#region Localization		
		public static System.Collections.ObjectModel.ReadOnlyCollection<CultureInfo> AvailableCultures
		{
			get
			{
				return LocalizationManager.AvailableCultures;
			}
		}

		public static CultureInfo CurrentUICulture
		{
			get
			{
				return LocalizationManager.CurrentUICulture;
			}

			set
			{
				LocalizationManager.CurrentUICulture = value;
			}
		}

		/// <summary>
		/// Any non-null string passed as sender selects LastFirst, and anything else selects
		/// FirstLast. The setting is saved and the combo moved while initializing is true, so
		/// FirstLastComboBox_SelectionChanged does not save a second time.
		/// </summary>
		void LocalizationManager_NameOrderChanged(object sender, EventArgs e)
		{
			initializing = true;
			var value = sender as string;
			if (value != null)
			{
				Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption = NameDisplayOption.LastFirst;
				Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
				FirstLastComboBox.SelectedIndex = 2;
			}
			else
			{
				Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption = NameDisplayOption.FirstLast;
				Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
				FirstLastComboBox.SelectedIndex = 0;
			}
			initializing = false;
		}

		/// <summary>
		/// Starts true so selection events raised during InitializeComponent and the constructor
		/// are ignored. Event handlers set it true again whenever they move a control themselves.
		/// </summary>
		private bool initializing = true;
		/// <summary>
		/// Only the first LanguageSelection change is swallowed; that handler clears this flag, and
		/// every later change is saved.
		/// </summary>
		private bool languageInitializing = true;
		/// <summary>
		/// True only while ThemeComboBox_SelectionChanged is calling LoadTheme, so a ThemeChanged
		/// raised during that call does not reselect the combo.
		/// </summary>
		private bool manualThemeChange;

		#endregion

		#region Theme handling
		/// <summary>
		/// Reverse of the index-to-name table in ThemeComboBox_SelectionChanged; both tables must
		/// stay in step.
		/// </summary>
		void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			initializing = true;
			if (!manualThemeChange)
			{
				switch (e.NewTheme)
				{
					case "":
						ThemeComboBox.SelectedIndex = 0;
						break;
					case "Aero":
						ThemeComboBox.SelectedIndex = 1;
						break;
					case "AeroNormalColor":
						ThemeComboBox.SelectedIndex = 2;
						break;
					case "Royale":
						ThemeComboBox.SelectedIndex = 3;
						break;
					case "Classic":
						ThemeComboBox.SelectedIndex = 4;
						break;
					case "Luna.Homestead":
						ThemeComboBox.SelectedIndex = 5;
						break;
					case "Luna.Metallic":
						ThemeComboBox.SelectedIndex = 6;
						break;
					case "Luna.NormalColor":
						ThemeComboBox.SelectedIndex = 7;
						break;
				}
			}
			initializing = false;
		}
		#endregion

		#region Properties

		public static bool IsWindows7
		{
			get { return OSInfo.RunningOnWin7; }
		}

		public static bool IsWindowsXP
		{
			// True whenever OSInfo.RunningOnVista is false.
			get { return !OSInfo.RunningOnVista; }
		}

		/// <summary>
		/// Builds a new list on every read. The list holds each short ('d') date pattern of every
		/// specific culture, with neutral cultures skipped because they carry no concrete format.
		/// </summary>
		public static List<DateTimePattern> DateTimeFormats
		{
			get
			{
				List<string> list = new List<string>();
				foreach (CultureInfo cultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures))
				{
					if (!cultureInfo.IsNeutralCulture)
						list.AddRange(cultureInfo.DateTimeFormat.GetAllDateTimePatterns('d'));
				}
				// Picks patterns with a two-digit year field: "d/M/yy" contains "yy" but not
				// "yyy", while "dd/MM/yyyy" contains both and is not picked. This set is passed to
				// RemoveRange.
				List<string> e = (from f in (IEnumerable<string>)list
								  where f.Contains("yy") && !f.Contains("yyy")
								  select f).ToList<string>();
				list.RemoveRange(e);
				// Ensures "dd/MM/yyyy" is offered even if no culture supplies it. Sort followed by
				// Distinct collapses the many identical patterns shared across cultures into one
				// entry each.
				list.Insert(0, "dd/MM/yyyy");
				list.Sort();
				list = (from g in list
						select g).Distinct<string>().ToList<string>();
				List<DateTimePattern> datetimepatters = new List<DateTimePattern>();

				foreach (string h in list)
				{
					datetimepatters.Add(new DateTimePattern()
					{
						Name = h
					});
				}
				// The localized "default" entry goes at index 0 above the sorted patterns.
				// ShortDateFormatComboBox_SelectionChanged treats index 0 as "dd/MM/yyyy".
				datetimepatters.Insert(0, new DateTimePattern
				{
					Name = Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_Default
				});
				return datetimepatters;
			}
		}

		#endregion

		#region Events		
		private void RevertToDefaultSettings_Click(object sender, RoutedEventArgs e)
		{
			// Resetting happens only when the user answers Yes; No leaves all settings as they
			// are.
			var res = MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ConfirmResetSettingsMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ConfirmResetSettings, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
			if (res == MessageBoxResult.Yes)
			{
				RevertToDefaultSettings();
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// Returns to the diagram view and then saves the application settings object.
			ApplicationViewManager.Instance.ShowDiagramView();

			Telvozo.MyFamilyTree.Properties.Settings.Default.EnableLogging = Telvozo.MyFamilyTree.Properties.Settings.Default.EnableLogging;
			Telvozo.MyFamilyTree.Properties.Settings.Default.EnablePhotoCompression = Telvozo.MyFamilyTree.Properties.Settings.Default.EnablePhotoCompression;
			Telvozo.MyFamilyTree.Properties.Settings.Default.CapitalizeSurnames = Telvozo.MyFamilyTree.Properties.Settings.Default.CapitalizeSurnames;

			Telvozo.MyFamilyTree.Properties.Settings.Default.FocusTreeOnLastViewedPersonOnLoad = Telvozo.MyFamilyTree.Properties.Settings.Default.FocusTreeOnLastViewedPersonOnLoad;
			Telvozo.MyFamilyTree.Properties.Settings.Default.MaxGedcomAge = Telvozo.MyFamilyTree.Properties.Settings.Default.MaxGedcomAge;

			Telvozo.MyFamilyTree.Properties.Settings.Default.PhotoCompressionThreshold = Telvozo.MyFamilyTree.Properties.Settings.Default.PhotoCompressionThreshold;
			Telvozo.MyFamilyTree.Properties.Settings.Default.PhotoCompressionLevel = Telvozo.MyFamilyTree.Properties.Settings.Default.PhotoCompressionLevel;

			Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
			Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
		}

		private void ZoomComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Tells listeners on ApplicationViewManager that Zoom changed, but only for user
			// selections.
			if (!initializing)
				ApplicationViewManager.Instance.OnPropertyChanged("Zoom");
		}

		private void ThemeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (initializing)
				return;
			// Set before LoadTheme and cleared after it, so the combo is not moved while the
			// chosen theme loads.
			manualThemeChange = true;
			string themeName = string.Empty;
			// Index 0, and any index outside 0 to 7, loads the empty theme name.
			switch (ThemeComboBox.SelectedIndex)
			{
				case 0:
					break;
				case 1:
					themeName = "Aero";
					break;
				case 2:
					themeName = "AeroNormalColor";
					break;
				case 3:
					themeName = "Royale";
					break;
				case 4:
					themeName = "Classic";
					break;
				case 5:
					themeName = "Luna.Homestead";
					break;
				case 6:
					themeName = "Luna.Metallic";
					break;
				case 7:
					themeName = "Luna.NormalColor";
					break;
			}
			ThemeManager.LoadTheme(themeName);
			manualThemeChange = false;
		}
		#endregion

		#region Advanced options
		private void ClearLog_Click(object sender, RoutedEventArgs e)
		{
			Logger.ClearLog();
		}

		private void AdjustClearTypeText_Click(object sender, RoutedEventArgs e)
		{
			// Windows 7 starts the ClearType tuner directly. XP and Vista first ask the user and
			// then open the display control panel. On any other system nothing happens.
			if (IsWindows7)
			{
				ProcessHelper.StartProcess("cttune.exe");
				return;
			}
			if (OSInfo.RunningOnXP)
			{
				var res = MessageBox.WPFMessageBox.Show(
				Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ClearTypeMessage,
				Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ClearTypeMessageHeader,
				MessageBoxButton.YesNo, MessageBoxImage.None);
				if (res == MessageBoxResult.Yes)
					ProcessHelper.StartProcess(@"control.exe", "desk.cpl,,3");
				return;
			}
			if (OSInfo.RunningOnVista)
			{
				var res = MessageBox.WPFMessageBox.Show(
				Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ClearTypeMessage,
				Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_ClearTypeMessageHeader,
				MessageBoxButton.YesNo, MessageBoxImage.None);
				if (res == MessageBoxResult.Yes)
					ProcessHelper.StartProcess(@"control.exe", "desk.cpl,,3");
				return;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Resets and saves the application settings and the localization settings. Controls in
		/// this dialog are not refreshed here.
		/// </summary>
		private static void RevertToDefaultSettings()
		{
			Telvozo.MyFamilyTree.Properties.Settings.Default.Reset();
			Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
			Telvozo.MyFamilyTree.Properties.Settings.Default.Reset();
			Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.Reset();
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.Save();
		}
		#endregion

		private void FirstLastComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!initializing)
			{
				// Indexes map to the same enum values the constructor uses. The setting is saved
				// for any index, including one outside 0 to 2, which leaves the option unchanged.
				switch (FirstLastComboBox.SelectedIndex)
				{
					case 0:
						Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption = NameDisplayOption.FirstLast;
						break;
					case 1:
						Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption = NameDisplayOption.LastCommaFirst;
						break;
					case 2:
						Telvozo.MyFamilyTree.Properties.Settings.Default.NameDisplayOption = NameDisplayOption.LastFirst;
						break;
				}
				Telvozo.MyFamilyTree.Properties.Settings.Default.Save();
			}
		}

		private void ShortDateFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (initializing)
				return;
			// Reselecting the stored index writes nothing and shows no message.
			if (Telvozo.MyFamilyTree.Properties.Settings.Default.ShortDateTimeFormatIndex == ShortDateFormatComboBox.SelectedIndex)
				return;
			// The index is kept in the application settings, while the pattern text goes to the
			// localization settings.
			Telvozo.MyFamilyTree.Properties.Settings.Default.ShortDateTimeFormatIndex = ShortDateFormatComboBox.SelectedIndex;
			Properties.Settings.Default.Save();
			// SelectedItem must be a DateTimePattern. Entry 0's Name is the localized "default"
			// label rather than a pattern, so it is replaced below.
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.ShortDateTimeFormat = ((DateTimePattern)ShortDateFormatComboBox.SelectedItem).Name;
			// For example, picking the default entry stores "dd/MM/yyyy", the same pattern
			// DateTimeFormats inserts into its list.
			if (ShortDateFormatComboBox.SelectedIndex == 0)
				Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.ShortDateTimeFormat = "dd/MM/yyyy";
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.Save();
			// Shows the same message and title used for a language change.
			MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.LocalizationMannager_LanguageChangeMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.LocalizationMannager_Language, MessageBoxButton.OK, MessageBoxImage.None);
		}

		private void LanguageSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (languageInitializing)
			{
				languageInitializing = false;
				return;
			}
			// SelectedItem must be a CultureInfo, matching the AvailableCultures items the XAML
			// can bind to.
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.CurrentUICulture = (CultureInfo)LanguageSelection.SelectedItem;
			Telvozo.MyFamilyTreeLocalization.Properties.Settings.Default.Save();
			MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.LocalizationMannager_LanguageChangeMessage, Telvozo.MyFamilyTreeLocalization.Properties.Resources.LocalizationMannager_Language, MessageBoxButton.OK, MessageBoxImage.None);
		}
	}
}

/*
 * Keeps the WPF application's merged resource dictionaries in step with the chosen theme and font.
 * LoadTheme swaps one program theme dictionary and one font dictionary, or slots a WPF system
 * theme in beneath them, and saves the program theme to Settings. ToggleTheme and
 * AdjustThemeForCurrentLightLevel pick the light or dark partner of the saved theme and route
 * through LoadTheme. ToggleDyslexicFont swaps only the font dictionary. Every dictionary comes
 * from one path-keyed cache, so removals match earlier additions by instance, and the first
 * LoadTheme with a .xaml path rebuilds Application.Current.Resources and ends the initializing
 * state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    internal static class ThemeManager
    {
        #region Fields

        /// <summary>
        /// True until the first LoadTheme with a .xaml path finishes; while set, LoadTheme ignores
        /// empty names, rebuilds the application resources and raises no ThemeChanged.
        /// </summary>
        private static bool _isInitializing;
        /// <summary>
        /// Set by ToggleTheme and AdjustThemeForCurrentLightLevel around their LoadTheme call; only
        /// ToggleTheme checks it and returns at once while it is set.
        /// </summary>
        private static bool _processingThemeChange;
        /// <summary>
        /// Reading from the last call that loaded a theme; it starts at 0, so a first reading above
        /// the threshold counts as a rise from dim.
        /// </summary>
        private static int _previousLightLevel;

        internal const string DarkTheme = "Themes\\DarkResources.xaml";
        internal const string LightTheme = "Themes\\LightResources.xaml";
        internal const string FlatLightTheme = "Themes\\FlatLightResources.xaml";
        internal const string FlatDarkTheme = "Themes\\FlatDarkResources.xaml";
        internal const string HC1Theme = "Themes\\HC1.xaml";
        internal const string HC2Theme = "Themes\\HC2.xaml";
        internal const string HCDarkTheme = "Themes\\HCBlack.xaml";
        internal const string HCLightTheme = "Themes\\HCWhite.xaml";
        internal const string OpenDyslexicFont = "Themes\\Controls\\DyslexicFonts.xaml";
        internal const string NormalFont = "Themes\\Controls\\Fonts.xaml";

        /// <summary>
        /// Readings at or below this value count as dim and readings above it as bright, so 400
        /// itself is dim.
        /// </summary>
        private const int LightLevelThresholdDark = 400;

        /// <summary>
        /// Defaults to DarkTheme, but that dictionary is not merged until the first LoadTheme,
        /// which is why that call skips removing it.
        /// </summary>
        private static string _currentTheme;
        private static readonly Dictionary<string, ResourceDictionary> _dictionaries = new Dictionary<string, ResourceDictionary>();
        /// <summary>
        /// The system theme dictionary now at index 0, or null while the Default (empty) name is in
        /// force.
        /// </summary>
        private static ResourceDictionary _systemTheme;

        #endregion

        #region Events

        public static event EventHandler<ThemeChangedEventArgs> ThemeChanged;
        public static event EventHandler<EventArgs> FontChanged;

        #endregion

        #region Public Properties

        public static bool IsDarkTheme
        {
            get
            {
                // Anything other than the three named light themes counts as dark, so HC1, HCBlack
                // and HCWhite all report true.
                return (_currentTheme != LightTheme && _currentTheme != FlatLightTheme && _currentTheme != HC2Theme);
            }
        }

        #endregion

        #region Methods

        static ThemeManager()
        {
            _isInitializing = true;
            _processingThemeChange = false;
            _previousLightLevel = 0;
            _currentTheme = DarkTheme;
        }

        /// <summary>
        /// Raised with a null sender; the argument is either a .xaml theme path or a system theme
        /// name, depending on which LoadTheme branch called.
        /// </summary>
        private static void OnThemeChanged(string theme)
        {
            EventHandler<ThemeChangedEventArgs> handler = ThemeChanged;
            if (handler != null)
                handler(null, new ThemeChangedEventArgs(theme));
        }

        private static void OnFontChanged()
        {
            EventHandler<EventArgs> handler = FontChanged;

            if (handler != null)
                handler(null, new EventArgs());
        }
        /// <summary>
        /// Loads each dictionary once, so that a later Remove takes out the very instance that was
        /// merged.
        /// </summary>
        private static ResourceDictionary GetDictionary(string path)
        {
            ResourceDictionary dictionary;
            if (!_dictionaries.TryGetValue(path, out dictionary))
            {
                dictionary = Application.LoadComponent(new Uri(path.Replace('\\', '/'), UriKind.Relative)) as ResourceDictionary;
                _dictionaries.Add(path, dictionary);
            }
            return dictionary;
        }

        /// <summary>
        /// The WPF system theme dictionary for a name the Options dialog offers: Aero and
        /// AeroNormalColor give Aero.NormalColor, Royale gives Royale.NormalColor, Classic and
        /// Luna.* stand as named.
        /// </summary>
        private static string SystemThemePath(string name)
        {
            // For "AeroNormalColor", Split leaves the whole name and Replace strips NormalColor to
            // give "Aero"; it has no dot and is not Classic, so the file becomes
            // "Aero.NormalColor". For "Luna.Metallic" the assembly is "Luna" and the file keeps
            // the full name.
            string assembly = name.Split('.')[0].Replace("NormalColor", string.Empty);
            string file = name.Contains(".") || name == "Classic" ? name : assembly + ".NormalColor";
            return "/PresentationFramework." + assembly + ";V4.0.0.0;31bf3856ad364e35;component/themes/" + file + ".xaml";
        }

        internal static void LoadTheme(string theme)
        {
            // Null is always ignored; an empty name is ignored only before the first program theme
            // loads, after which it selects the Default system theme.
            if (theme == null || (_isInitializing && theme.Length == 0))
                return;

            // The Options dialog passes a WPF system theme name ("" for Default). Its dictionary
            // goes in beneath the program's own theme, which stays loaded and saved as it is.
            if (!theme.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            {
                // Removing the previous instance first keeps at most one system dictionary merged.
                if (_systemTheme != null)
                    Application.Current.Resources.MergedDictionaries.Remove(_systemTheme);
                _systemTheme = theme.Length == 0 ? null : GetDictionary(SystemThemePath(theme));
                if (_systemTheme != null)
                    Application.Current.Resources.MergedDictionaries.Insert(0, _systemTheme);
                // This branch leaves _currentTheme, the saved AppTheme and _isInitializing
                // untouched.
                OnThemeChanged(theme);
                return;
            }

            if (_isInitializing)
            {
                // The first load replaces the whole application dictionary and drops whatever it
                // held; off Vista, HC1Res goes in first, beneath everything added later.
                Application.Current.Resources = new ResourceDictionary();
                if (!OSInfo.RunningOnVista)
                {
                    Application.Current.Resources.BeginInit();
                    Application.Current.Resources.MergedDictionaries.Add(GetDictionary("Resources/HC1Res.xaml"));
                    Application.Current.Resources.EndInit();
                }
            }

            Application.Current.Resources.BeginInit();
            // On the first load _currentTheme is a default that was never merged, so only later
            // loads remove it; the cached instance lets Remove find the exact object.
            if (!_isInitializing)
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(_currentTheme));

            Application.Current.Resources.MergedDictionaries.Add(GetDictionary(theme));

            // Both font dictionaries are removed before one is added back, so the chosen one ends
            // up after the theme dictionary and its entries win over the theme's.
            if (Settings.Default.UseOpenDyslexicFont)
            {
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(NormalFont));
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(OpenDyslexicFont));
                Application.Current.Resources.MergedDictionaries.Add(GetDictionary(OpenDyslexicFont));
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(OpenDyslexicFont));
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(NormalFont));
                Application.Current.Resources.MergedDictionaries.Add(GetDictionary(NormalFont));
            }
            Application.Current.Resources.EndInit();

            // Only a .xaml path reaches here, so the AppTheme saved here is one that ToggleTheme
            // and the light sensor can compare against their constants.
            _currentTheme = theme;
            Settings.Default.AppTheme = theme;
            Settings.Default.Save();

            if (!_isInitializing)
                OnThemeChanged(theme);

            // Clearing the flag last means the very first load saves the theme but raises no
            // ThemeChanged.
            _isInitializing = false;
        }

        internal static void ToggleDyslexicFont()
        {
            // Relies on the setting matching the merged font. The active dictionary is removed,
            // the setting is flipped and the other one is added at the end; with the setting
            // false, Fonts.xaml goes out and DyslexicFonts.xaml comes in. Only FontChanged is
            // raised.
            bool dyslexicFontEnabled = false;
            if (Settings.Default.UseOpenDyslexicFont)
            {
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(OpenDyslexicFont));
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Remove(GetDictionary(NormalFont));
                dyslexicFontEnabled = true;
            }

            Settings.Default.UseOpenDyslexicFont = !Settings.Default.UseOpenDyslexicFont;

            if (dyslexicFontEnabled)
                Application.Current.Resources.MergedDictionaries.Add(GetDictionary(OpenDyslexicFont));
            else
                Application.Current.Resources.MergedDictionaries.Add(GetDictionary(NormalFont));

            Settings.Default.Save();
            OnFontChanged();
        }
        internal static void ToggleTheme()
        {
            string theme;
            bool themeIsDark, themeIsFlat;
            string lightTheme, darkTheme;
            // A ThemeChanged handler that calls ToggleTheme during the LoadTheme below returns
            // here instead of toggling again.
            if (_processingThemeChange)
                return;

            _processingThemeChange = true;

            // Reads the saved setting, not _currentTheme; the two agree after any .xaml LoadTheme.
            theme = Settings.Default.AppTheme;

            if (theme == DarkTheme || theme == FlatDarkTheme)
                themeIsDark = true;
            else
                themeIsDark = false;

            if (theme == FlatDarkTheme || theme == FlatLightTheme)
                themeIsFlat = true;
            else
                themeIsFlat = false;

            lightTheme = LightTheme;
            darkTheme = DarkTheme;
            if (themeIsFlat)
            {
                lightTheme = FlatLightTheme;
                darkTheme = FlatDarkTheme;
            }

            // Anything other than Dark or FlatDark, the high-contrast themes included, moves to a
            // dark theme: FlatLight goes to FlatDark and HC1 goes to Dark.
            if (themeIsDark)
            {
                LoadTheme(lightTheme);
            }
            else
            {
                LoadTheme(darkTheme);
            }

            _processingThemeChange = false;
        }

        internal static void AdjustThemeForCurrentLightLevel(int lightLevel)
        {
            bool dark, light, flat, turnedBright, turnedDim;
            string theme;
            string lightTheme, darkTheme;

            if (!Settings.Default.EnableLightSensor)
                return;

            // Every early return below must clear this flag. Otherwise later toggles are ignored.
            _processingThemeChange = true;

            theme = Settings.Default.AppTheme;
            bool invert = Settings.Default.InvertLightSensor;

            dark = theme == DarkTheme || theme == FlatDarkTheme;
            light = theme == LightTheme || theme == FlatLightTheme;
            flat = theme == FlatLightTheme || theme == FlatDarkTheme;

            // High-contrast and other saved themes are left alone by the sensor.
            if (!dark && !light)
            {
                _processingThemeChange = false;
                return;
            }

            // With InvertLightSensor the two flags swap, so the steps below treat the current
            // theme as its opposite.
            if (invert)
            {
                dark = !dark;
                light = !light;
            }

            // turnedBright is true on a rise across the threshold, or while the reading stays
            // bright and the possibly swapped light flag is set. turnedDim mirrors this for dim
            // readings. Without inversion, saved Dark with previous 0 and reading 500 loads the
            // dark theme, and a later reading of 300 loads the light one.
            if (lightLevel <= LightLevelThresholdDark)
                turnedBright = false;
            else if (_previousLightLevel <= LightLevelThresholdDark)
                turnedBright = true;
            else
                turnedBright = light;

            if (lightLevel > LightLevelThresholdDark)
                turnedDim = false;
            else if (_previousLightLevel > LightLevelThresholdDark)
                turnedDim = true;
            else
                turnedDim = dark;

            // _previousLightLevel is not updated on this return. With Dark, previous 500 and
            // reading 600, both flags are false and nothing happens.
            if (!turnedBright && !turnedDim)
            {
                _processingThemeChange = false;
                return;
            }

            // Flipping again here means that with inversion a fall below the threshold loads the
            // dark variant.
            if (invert)
                turnedDim = !turnedDim;

            lightTheme = LightTheme;
            darkTheme = DarkTheme;
            if (flat)
            {
                lightTheme = FlatLightTheme;
                darkTheme = FlatDarkTheme;
            }

            // Keeps the flat or classic family of the saved theme; without inversion a dim outcome
            // picks the light variant.
            if (turnedDim)
            {
                LoadTheme(lightTheme);
            }
            else
            {
                LoadTheme(darkTheme);
            }

            // Recorded only after a theme was loaded.
            _previousLightLevel = lightLevel;
            _processingThemeChange = false;
        }
        #endregion
    }
}

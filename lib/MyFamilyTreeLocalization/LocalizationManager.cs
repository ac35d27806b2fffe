namespace Telvozo.MyFamilyTreeLocalization
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Resources;
	using System.Threading;
	using System.Windows;
	using Telvozo.MyFamilyTreeLocalization.Properties;

	/// <summary>
	/// Chooses the language of the user interface. English is built in; every other language is a
	/// satellite assembly in Languages\&lt;culture&gt;\MyFamilyTreeLocalization.resources.dll beside the program.
	/// </summary>
	public static class LocalizationManager
	{
		private static readonly CultureInfo NeutralCulture = CultureInfo.GetCultureInfo("en-US");

		// Languages that write the family name before the given name.
		private static readonly string[] FamilyNameFirstLanguages = { "hu", "ja", "ko", "zh", "vi" };

		private static ReadOnlyCollection<CultureInfo> _availableCultures;
		private static CultureInfo _currentUICulture;
		private static bool _appliedRightToLeft;

		/// <summary>Raised when the flow direction of the user interface changes.</summary>
		public static event EventHandler FlowDirectionChanged;

		/// <summary>Raised when the chosen language writes names in the other order; the sender is the culture name
		/// for family-name-first languages and null otherwise.</summary>
		public static event EventHandler NameOrderChanged;

		/// <summary>English and every language pack found in the Languages folder.</summary>
		public static ReadOnlyCollection<CultureInfo> AvailableCultures
		{
			get
			{
				if (_availableCultures == null)
				{
					var cultures = new List<CultureInfo> { NeutralCulture };
					string languages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
					if (Directory.Exists(languages))
					{
						foreach (string folder in Directory.GetDirectories(languages))
						{
							if (!File.Exists(Path.Combine(folder, "MyFamilyTreeLocalization.resources.dll")))
								continue;
							try
							{
								CultureInfo culture = CultureInfo.GetCultureInfo(Path.GetFileName(folder));
								if (!cultures.Contains(culture))
									cultures.Add(culture);
							}
							catch (CultureNotFoundException)
							{
							}
						}
					}
					_availableCultures = cultures.AsReadOnly();
				}
				return _availableCultures;
			}
		}

		/// <summary>Culture for numbers and dates (the user's regional settings).</summary>
		public static CultureInfo CurrentCulture => Thread.CurrentThread.CurrentCulture;

		/// <summary>Language of the user interface; setting it loads that language's resources.</summary>
		public static CultureInfo CurrentUICulture
		{
			get { return _currentUICulture ?? Thread.CurrentThread.CurrentUICulture; }
			set
			{
				bool nameOrderChanged = IsFamilyNameFirst(value) != IsFamilyNameFirst(CurrentUICulture);
				Apply(value);
				LoadLanguageCustomizations();
				if (nameOrderChanged)
					NameOrderChanged?.Invoke(IsFamilyNameFirst(value) ? value.Name : null, EventArgs.Empty);
			}
		}

		public static FlowDirection CurrentUIFlowDirection => CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

		/// <summary>Looks up strings by key (fact tags, enum names, descriptors) in the current language.</summary>
		public static ResourceManager ResourceManager => Resources.ResourceManager;

		/// <summary>
		/// Loads the language saved in the settings, or else the system language when a pack for it (or
		/// for its parent language) is installed, or else English.
		/// </summary>
		public static void LoadLanguageResources()
		{
			CultureInfo culture = Settings.Default.CurrentUICulture;
			if (culture == null)
			{
				CultureInfo system = Thread.CurrentThread.CurrentUICulture;
				culture = AvailableCultures.FirstOrDefault(c => c.Name == system.Name)
					?? AvailableCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == system.TwoLetterISOLanguageName)
					?? NeutralCulture;
			}
			Apply(culture);
		}

		/// <summary>Applies what the loaded language changes in the windows: its flow direction.</summary>
		public static void LoadLanguageCustomizations()
		{
			bool rightToLeft = CurrentUICulture.TextInfo.IsRightToLeft;
			if (rightToLeft != _appliedRightToLeft)
			{
				_appliedRightToLeft = rightToLeft;
				FlowDirectionChanged?.Invoke(null, EventArgs.Empty);
			}
		}

		private static void Apply(CultureInfo culture)
		{
			_currentUICulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;
			CultureInfo.DefaultThreadCurrentUICulture = culture;
			Resources.Culture = culture;
		}

		private static bool IsFamilyNameFirst(CultureInfo culture) => culture != null && FamilyNameFirstLanguages.Contains(culture.TwoLetterISOLanguageName);
	}
}

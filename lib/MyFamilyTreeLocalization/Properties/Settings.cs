namespace Telvozo.MyFamilyTreeLocalization.Properties
{
	using System.Configuration;
	using System.Globalization;

	/// <summary>
	/// User settings of the localization: the chosen language and the short date format.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default => defaultInstance;

		/// <summary>Language chosen by the user; null until one is chosen, which means the system language.</summary>
		[UserScopedSetting]
		public CultureInfo CurrentUICulture
		{
			get { return (CultureInfo)this[nameof(CurrentUICulture)]; }
			set { this[nameof(CurrentUICulture)] = value; }
		}

		/// <summary>Short date pattern; "(L)" stands for the current culture's own short date pattern.</summary>
		[UserScopedSetting]
		[DefaultSettingValue("(L)")]
		public string ShortDateTimeFormat
		{
			get { return (string)this[nameof(ShortDateTimeFormat)]; }
			set { this[nameof(ShortDateTimeFormat)] = value; }
		}
	}
}

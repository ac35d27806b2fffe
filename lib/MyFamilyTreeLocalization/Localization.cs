namespace Telvozo.MyFamilyTree.Localization
{
	using System;
	using System.Windows.Markup;
	using Telvozo.MyFamilyTreeLocalization;

	/// <summary>
	/// Property names, file name parts and statistics texts used by the program.
	/// </summary>
	public static class Strings
	{
		public const string PFRelativePathProperty = "RelativePath";
		public const string PFDescriptionProperty = "Description";
		public const string PFTitleProperty = "Title";
		public const string PFPlaceProperty = "Place";
		public const string PFRatingProperty = "Rating";
		public const string PFDateTakenProperty = "DateTaken";
		public const string PFThumbnailRelativePathProperty = "ThumbnailRelativePath";
		public const string primaryName = "PrimaryName";

		/// <summary>Appended to a packaged file's path to name the file holding its properties.</summary>
		public const string FilePersistedPropertiesSuffix = ".properties";

		/// <summary>Extension of a packaged file's thumbnail.</summary>
		public const string ThumbnailPrefix = ".thumb";

		public static string MALES_COLUMN_NAME => Get(nameof(MALES_COLUMN_NAME));
		public static string FEMALES_COLUMN_NAME => Get(nameof(FEMALES_COLUMN_NAME));
		public static string DASH => Get(nameof(DASH));
		public static string FORMAT_TOTALAVG => Get(nameof(FORMAT_TOTALAVG));
		public static string FORMAT_LESSTHAN18YRS => Get(nameof(FORMAT_LESSTHAN18YRS));
		public static string FORMAT_BETWEEN18AND24YRS => Get(nameof(FORMAT_BETWEEN18AND24YRS));
		public static string FORMAT_BETWEEN25AND39YRS => Get(nameof(FORMAT_BETWEEN25AND39YRS));
		public static string FORMAT_BETWEEN40AND49YRS => Get(nameof(FORMAT_BETWEEN40AND49YRS));
		public static string FORMAT_BETWEEN50AND59YRS => Get(nameof(FORMAT_BETWEEN50AND59YRS));
		public static string FORMAT_BETWEEN60AND64YRS => Get(nameof(FORMAT_BETWEEN60AND64YRS));
		public static string FORMAT_BETWEEN65AND84YRS => Get(nameof(FORMAT_BETWEEN65AND84YRS));
		public static string FORMAT_OVER85YRS => Get(nameof(FORMAT_OVER85YRS));
		public static string FORMAT_TotalDeath => Get(nameof(FORMAT_TotalDeath));
		public static string FMT_AvgAgeAtFirstChild => Get(nameof(FMT_AvgAgeAtFirstChild));
		public static string FMT_AvgAgeAtFirstMarriage => Get(nameof(FMT_AvgAgeAtFirstMarriage));
		public static string FMT_ChildrenEach => Get(nameof(FMT_ChildrenEach));
		public static string FMT_PercDead => Get(nameof(FMT_PercDead));
		public static string FMT_PercLiving => Get(nameof(FMT_PercLiving));
		public static string FMT_Males => Get(nameof(FMT_Males));
		public static string FMT_LongestLived => Get(nameof(FMT_LongestLived));
		public static string FMT_Spouses => Get(nameof(FMT_Spouses));

		private static string Get(string name) => LocalizationManager.ResourceManager.GetString("Strings_" + name, LocalizationManager.CurrentUICulture);
	}

	/// <summary>
	/// Punctuation of name display.
	/// </summary>
	public static class Resources
	{
		/// <summary>Separator after the family name when it is shown first.</summary>
		public static string COMMA => LocalizationManager.ResourceManager.GetString(nameof(COMMA), LocalizationManager.CurrentUICulture);
	}

	/// <summary>
	/// Messages of exceptions.
	/// </summary>
	public static class Global
	{
		public static string TimelineCompareToException => LocalizationManager.ResourceManager.GetString("Global_" + nameof(TimelineCompareToException), LocalizationManager.CurrentUICulture);
	}

	/// <summary>
	/// XAML markup extension {l:Loc Key}: the text of Key in the current language, or Key itself when there is none.
	/// </summary>
	[MarkupExtensionReturnType(typeof(string))]
	public class LocExtension : MarkupExtension
	{
		public LocExtension()
		{
		}

		public LocExtension(string key)
		{
			Key = key;
		}

		[ConstructorArgument("key")]
		public string Key { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return LocalizationManager.ResourceManager.GetString(Key, LocalizationManager.CurrentUICulture) ?? Key;
		}
	}
}

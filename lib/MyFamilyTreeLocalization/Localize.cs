namespace Telvozo.MyFamilyTreeLocalization
{
	/// <summary>
	/// Format strings of views that read them outside Properties.Resources.
	/// </summary>
	public static class Localize
	{
		/// <summary>"{0} of {1}": number of the image shown and the number of images.</summary>
		public static string Slideshow_CurrentImageCounter => LocalizationManager.ResourceManager.GetString(nameof(Slideshow_CurrentImageCounter), LocalizationManager.CurrentUICulture);
	}
}

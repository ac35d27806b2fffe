namespace Telvozo.MyFamilyTreeLocalization
{
	using System.Threading;
	using Telvozo.MyFamilyTreeLocalization.Properties;

	/// <summary>
	/// Language set-up of views that are built in code.
	/// </summary>
	public static class Languages
	{
		/// <summary>
		/// Makes the relationship editor about to be built read its texts in the chosen language.
		/// </summary>
		public static void DetailsEditRelationshipsUserControlLangText()
		{
			Thread.CurrentThread.CurrentUICulture = LocalizationManager.CurrentUICulture;
			Resources.Culture = LocalizationManager.CurrentUICulture;
		}
	}
}

using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
	{
	/// <summary>
	/// This class contains all webreport options.
	/// </summary>
	public class WebReportOptions
		{ // Functions >>

	#region - Properties -

		/// <summary>
		/// This property gets or sets the selected person. Is null if report type is not person relative.
		/// </summary>
		public Person SelectedPerson { get; set; }

		/// <summary>
		/// This property gets or sets the selected family. Is null if report type is not a family.
		/// </summary>
		public Family SelectedFamily { get; set; }

		/// <summary>
		/// This property gets the report label.
		/// </summary>
		public String ReportTitle
			{
			get
				{
				switch (this.ReportType)
					{
					case WebReportType.Ahnentafel:
					case WebReportType.Relatives:
					case WebReportType.Narrative:
					case WebReportType.Story:
					case WebReportType.Person:
					case WebReportType.PersonTimeline:
						// Person-focused and family reports share the "focused by" format, while
						// all other types use the plain "focused" format with the type name.
						return String.Format(Properties.Resources.WebReport_FocusedBy0, this.ReportType);
					case WebReportType.Family:
						return String.Format(Properties.Resources.WebReport_FocusedBy0, this.ReportType);
					default:
						return String.Format(Properties.Resources.WebReport_Focused0, this.ReportType);
					}
				}
			}

		/// <summary>
		/// This property gets the focus of the report.
		/// </summary>
		public String ReportFocus
			{
			get
				{
				switch (this.ReportType)
					{
					case WebReportType.Ahnentafel:
					case WebReportType.Relatives:
					case WebReportType.Narrative:
					case WebReportType.Story:
					case WebReportType.Person:
					case WebReportType.PersonTimeline:
						// Requires SelectedPerson to be set for these types; after Reset it is
						// null and this throws.
						return this.SelectedPerson.PrimaryName.FirstLast;
					case WebReportType.Family:
						// When only one spouse is recorded, that spouse's name alone is the focus.
						if (this.SelectedFamily.Husband == null)
							return this.SelectedFamily.Wife.PrimaryName.FirstLast;
						if (this.SelectedFamily.Wife == null)
							return this.SelectedFamily.Husband.PrimaryName.FirstLast;
						return String.Format(Properties.Resources.WebReport_Family0And1, this.SelectedFamily.Husband.PrimaryName.FirstLast, this.SelectedFamily.Wife.PrimaryName.FirstLast);
					default:
						// Tree-wide reports take the title of the loaded family file instead of a
						// selection.
						return Data.Instance.Family.FamilyProperties.TitleString;
					}
				}
			}

		/// <summary>
		/// This property gets or sets the report type.
		/// </summary>
		public WebReportType ReportType { get; set; }

		/// <summary>
		/// This property gets or sets the report preview state.
		/// </summary>
		public Boolean IsPreview { get; set; }

		/// <summary>
		/// This property gets or sets the report backup state.
		/// </summary>
		public Boolean IsBackup { get; set; }

		/// <summary>
		/// This property gets whether images will be embedded within the report.
		/// </summary>
		public Boolean EmbedImages
			{
			get
				{
				// Preview and backup never embed images, whatever the user setting says.
				if (this.IsPreview || this.IsBackup)
					return false;
				return Properties.Settings.Default.Reports_EmbedPhotos;
				}
			}

	#endregion - Properties -

	#region - Methods -

		/// <summary>
		/// This function resets the options.
		/// </summary>
		public void Reset()
			{
			this.SelectedPerson = null;
			this.SelectedFamily = null;
			// ReportType and IsBackup are left unchanged, so a reset keeps the last type and
			// backup state.
			this.IsPreview = false;
			}

	#endregion - Methods -

		} // Functions <<
	} // class

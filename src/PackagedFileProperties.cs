using System;
using System.Collections.ObjectModel;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The properties of a packaged file that are kept beside it, in a file of their own
	/// (see PackagedFile.LoadProperties and SaveProperties).
	/// </summary>
	[Serializable]
	public class PackagedFileProperties
	{
		private ObservableCollection<string> _tags = new ObservableCollection<string>();

		public string Title { get; set; }

		public string Description { get; set; }

		public string Place { get; set; }

		public DateTime DateTaken { get; set; }

		public double? Rating { get; set; }

		public string ThumbnailRelativePath { get; set; }

		/// <summary>
		/// Ids of the people the file is tagged with.
		/// </summary>
		public ObservableCollection<string> Tags
		{
			get { return _tags; }
		}
	}
}

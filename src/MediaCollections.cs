using System.Collections.Specialized;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The change flag the media collections raise whenever their items change.
	/// </summary>
	public sealed partial class AttachmentCollection
	{
		/// <summary>The folder of the data folder that holds the attachments.</summary>
		public const string AttachmentFolder = Attachment.AttachmentsFolderName;

		public bool IsCollectionChanged { get; set; }

		private void AttachmentCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsCollectionChanged = true;
		}
	}

	public sealed partial class AudioVideoCollection
	{
		/// <summary>The folder of the data folder that holds the audio and video files.</summary>
		public const string AudioVideoFolder = AudioVideo.AudioVideoFolderName;

		public bool IsCollectionChanged { get; set; }

		private void AudioVideoCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsCollectionChanged = true;
		}
	}

	public sealed partial class PhotoCollection
	{
		/// <summary>The folder of the data folder that holds the photos.</summary>
		public const string PhotoFolder = Photo.PhotosFolderName;

		public bool IsCollectionChanged { get; set; }

		private void PhotoCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IsCollectionChanged = true;
		}

		/// <summary>
		/// Sets up a new photo collection the way the other media collections set themselves up.
		/// </summary>
		private static void dby(PhotoCollection photos)
		{
			photos.IsCollectionChanged = true;
			photos.CollectionChanged += photos.PhotoCollection_CollectionChanged;
		}
	}
}

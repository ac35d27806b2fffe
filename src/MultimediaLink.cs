/*
 * Holds one media link as a bindable object. Each setter stores the new value and raises a
 * property-changed notification only when the value differs from the stored one, so setting the
 * same value again stays silent. Id is written by XmlSerializer as an attribute.
 */
using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A link to a media file (GEDCOM OBJE): its file reference, format, medium and title.
	/// </summary>
	[Serializable]
	public sealed class MultimediaLink : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Every field starts as null; the setters compare strings with !=, which is ordinal value
		/// equality.
		/// </summary>
		private string _id, _note, _descriptiveTitle, _multimediaFileReference, _multimediaFormat, _originalFilePath;
		private SourceMediaType _mediaType;

		/// <summary>
		/// The other public properties are written as child elements.
		/// </summary>
		[XmlAttribute]
		public string Id { get => _id; set { if (_id != value) { _id = value; OnPropertyChanged(nameof(Id)); } } }

		public string Note { get => _note; set { if (_note != value) { _note = value; OnPropertyChanged(nameof(Note)); } } }

		public string DescriptiveTitle { get => _descriptiveTitle; set { if (_descriptiveTitle != value) { _descriptiveTitle = value; OnPropertyChanged(nameof(DescriptiveTitle)); } } }

		public SourceMediaType MediaType { get => _mediaType; set { if (_mediaType != value) { _mediaType = value; OnPropertyChanged(nameof(MediaType)); } } }

		public string MultimediaFileReference { get => _multimediaFileReference; set { if (_multimediaFileReference != value) { _multimediaFileReference = value; OnPropertyChanged(nameof(MultimediaFileReference)); } } }

		public string MultimediaFormat { get => _multimediaFormat; set { if (_multimediaFormat != value) { _multimediaFormat = value; OnPropertyChanged(nameof(MultimediaFormat)); } } }

		public string OriginalFilePath { get => _originalFilePath; set { if (_originalFilePath != value) { _originalFilePath = value; OnPropertyChanged(nameof(OriginalFilePath)); } } }
	}
}

using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The story of a person: a file in the Stories folder of the family's data folder, either
	/// plain text or a XAML document written by the story editor. A story imported from GEDCOM
	/// may exist only as text until it is saved.
	/// </summary>
	[Serializable]
	public sealed class Story
	{
		public const string StoriesFolderName = "Stories";
		private const string XamlExtension = ".xaml";

		private string _relativePath;

		/// <summary>
		/// The path of the story file, relative to the Stories folder.
		/// </summary>
		public string RelativePath
		{
			get { return _relativePath; }
			set { _relativePath = value; }
		}

		/// <summary>
		/// Built on each read from the current data folder; empty when the story has no file.
		/// </summary>
		[XmlIgnore]
		public string AbsolutePath
		{
			get
			{
				if (string.IsNullOrEmpty(_relativePath))
					return string.Empty;
				return Path.Combine(StoriesFolder, _relativePath);
			}
		}

		/// <summary>
		/// Note text of a GEDCOM import, kept until the story is saved to a file.
		/// </summary>
		public string GedcomImportStoryText { get; set; }

		/// <summary>
		/// The plain text of the story: the file's text, or else the imported text.
		/// </summary>
		[XmlIgnore]
		public string StoryText
		{
			get
			{
				if (!File.Exists(AbsolutePath))
					return GedcomImportStoryText ?? string.Empty;
				if (!IsXaml)
					return File.ReadAllText(AbsolutePath);
				var document = new FlowDocument();
				var range = new TextRange(document.ContentStart, document.ContentEnd);
				Load(range, null);
				return range.Text;
			}
		}

		private static string StoriesFolder
		{
			get { return Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, StoriesFolderName); }
		}

		private bool IsXaml
		{
			get { return string.Equals(Path.GetExtension(_relativePath), XamlExtension, StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// Writes plain text as the story file of the given name.
		/// </summary>
		public void Save(string storyText, string storyFileName)
		{
			string fileName = GetSafeFileName(storyFileName);
			Directory.CreateDirectory(StoriesFolder);
			File.WriteAllText(Path.Combine(StoriesFolder, fileName), storyText ?? string.Empty);
			RelativePath = fileName;
		}

		/// <summary>
		/// Writes the editor's document as a XAML story file. The file takes the .xaml extension,
		/// so the annotations the viewer keeps beside it (same name, .xml) never overwrite it.
		/// </summary>
		public void Save(TextRange range, string storyFileName)
		{
			string fileName = Path.ChangeExtension(GetSafeFileName(storyFileName), XamlExtension);
			Directory.CreateDirectory(StoriesFolder);
			using (var stream = new FileStream(Path.Combine(StoriesFolder, fileName), FileMode.Create, FileAccess.Write))
				range.Save(stream, DataFormats.Xaml);
			RelativePath = fileName;
		}

		/// <summary>
		/// Puts the story into the given range; a story without a file gives its imported text.
		/// </summary>
		public void Load(TextRange range, Person person)
		{
			if (!File.Exists(AbsolutePath))
			{
				range.Text = GedcomImportStoryText ?? string.Empty;
				return;
			}
			using (var stream = new FileStream(AbsolutePath, FileMode.Open, FileAccess.Read))
				range.Load(stream, IsXaml ? DataFormats.Xaml : DataFormats.Text);
		}

		/// <summary>
		/// Deletes the story file and forgets the story's path and text.
		/// </summary>
		public void Delete()
		{
			if (File.Exists(AbsolutePath))
				FoldersManager.TryDeleteFile(AbsolutePath);
			RelativePath = null;
			GedcomImportStoryText = null;
		}

		/// <summary>
		/// A file name with the characters a file system does not allow replaced.
		/// </summary>
		public static string GetSafeFileName(string fileName)
		{
			return FoldersManager.GetSafeFileName(fileName);
		}
	}
}

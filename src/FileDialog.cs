/*
 * Maps each supported file kind to its dialog filters and optional default extension, then shows
 * standard Windows open, save and folder-picking dialogs built from that table. A static
 * constructor fills the table once. ShowDialog looks up the requested kind, turns its filter
 * objects into the pipe-separated filter text the Win32 dialogs take, and returns the chosen paths
 * or null. The filter objects come from the API Code Pack, but only their display names and
 * extension lists are read here. ShowFolderBrowserDialog stands apart from the table and uses the
 * Windows Forms folder picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Knows all the filters and stuff for the file dialogs.
	/// </summary>
	internal static class FileDialog
	{
		/// <summary>
		/// Picks the dialog class and how many paths come back: Open and Save return one path,
		/// while OpenMultiple turns on multiselect and may return several.
		/// </summary>
		public enum FileDialogMode
		{
			Open,
			Save,
			OpenMultiple
		}

		/// <summary>
		/// Only some values have a table entry. AllFiles and Family have none, so passing them to
		/// ShowDialog makes the dictionary lookup throw KeyNotFoundException.
		/// </summary>
		public enum FileType
		{
			AllFiles = 0,
			AllFamilyTreeFiles,
			AllMyFamilyTreeFiles,
			FamilyX,
			Family,
			Gedcom,
			Attachments,
			AudioVideo,
			Images,
			Html,
			Kml,
			Xps,
			Merge,
			Txt,
			Csv
		}

		/// <summary>
		/// One table row holds the filters in display order and an extension the dialog appends
		/// when the user types a name without one. Rows that leave it unset get no default.
		/// </summary>
		class FileTypeInformation
		{
			public string DefaultExtension { get; set; }
			public CommonFileDialogFilter[] Filters { get; set; }
		}

		/// <summary>
		/// Written only in the static constructor and read afterwards, so every call sees the same
		/// filter set for a given FileType.
		/// </summary>
		static readonly Dictionary<FileType, FileTypeInformation> TypeInformationDictionary;

		static FileDialog()
		{
			TypeInformationDictionary = new Dictionary<FileType, FileTypeInformation>();
			// With the dialog's default filter index the first filter of each array is the one
			// shown initially, so the combined "all supported" entries come first.
			TypeInformationDictionary[FileType.AllFamilyTreeFiles] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_AllSupportedFiles, "*.ftb;*.eftb;*.ged"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFile,"*.ftb"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFile,"*.eftb"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_RootsMagicFile, "*.rmgc"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_GedcomFiles,"*.ged")
						}
			};
			TypeInformationDictionary[FileType.AllMyFamilyTreeFiles] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_AllSupportedFiles, "*.ftb;*.eftb;*.ged;*.tgz;*.tdrs;*.tmtr;*.tmd;*.xml;*.rmgc"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFile,"*.ftb"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFileEncrypted,"*.eftb"),
						}
			};
			TypeInformationDictionary[FileType.FamilyX] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFile,"*.ftb"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFileEncrypted,"*.eftb")
						}
			};
			TypeInformationDictionary[FileType.Gedcom] = new FileTypeInformation
			{
				DefaultExtension = ".ged",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_GedcomFiles,"*.ged")
						}
			};
			TypeInformationDictionary[FileType.Attachments] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_AttachmentFiles,"*.avi;*.mpg;*.wmv;*jpg;*.bmp;*.gif;*.png;*.mp3;*.wav")
						}
			};
			TypeInformationDictionary[FileType.AudioVideo] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_AudioVideoFiles, FileExtensions.AudioVideoStarExtensions),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_AudioFiles,"*.mp3;*.wav"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_VideoFiles,"*.avi;*.mpg;*.wmv")
						}
			};
			TypeInformationDictionary[FileType.Images] = new FileTypeInformation
			{
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_ImageFiles,"*.jpg;*.bmp;*.gif;*.png")
						}
			};
			TypeInformationDictionary[FileType.Html] = new FileTypeInformation
			{
				DefaultExtension = ".html",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_HtmlFiles, "*.html")
						}
			};
			TypeInformationDictionary[FileType.Kml] = new FileTypeInformation
			{
				DefaultExtension = ".kml",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_KmlFiles,"*.kml"),
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_KmzFiles,"*.kmz")
						}
			};
			TypeInformationDictionary[FileType.Xps] = new FileTypeInformation
			{
				DefaultExtension = ".xps",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_XpsFiles,"*.xps")
						}
			};
			TypeInformationDictionary[FileType.Merge] = new FileTypeInformation
			{
				DefaultExtension = ".ftb",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_MyFamilyTreeFile,"*.ftb")
						}
			};
			TypeInformationDictionary[FileType.Txt] = new FileTypeInformation
			{
				DefaultExtension = ".txt",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_TxtFiles, "*.txt")
						}
			};
			TypeInformationDictionary[FileType.Csv] = new FileTypeInformation
			{
				DefaultExtension = ".csv",
				Filters = new CommonFileDialogFilter[]
						{
							new CommonFileDialogFilter(MyFamilyTreeLocalization.Properties.Resources.Dialogs_CsvFiles, "*.csv")
						}
			};
		}

		/// <returns>null if user cancels, file names if user selects files.</returns>
		public static string[] ShowDialog(FileDialogMode dialogMode, FileType fileType, string title, string initialDirectory)
		{
			// Stays null for a mode value outside the three named members, which the check below
			// turns into a null result, the same as a cancel.
			Microsoft.Win32.FileDialog dialog = null;
			switch (dialogMode)
			{
				case FileDialogMode.Open:
					dialog = new Microsoft.Win32.OpenFileDialog();
					break;
				case FileDialogMode.Save:
					dialog = new Microsoft.Win32.SaveFileDialog();
					break;
				case FileDialogMode.OpenMultiple:
					dialog = new Microsoft.Win32.OpenFileDialog();
					break;
			}
			if (dialog == null) return null;
			FileTypeInformation info = TypeInformationDictionary[fileType];

			List<string> filters = new List<string>();
			CommonFileDialogFilter[] choices = info.Filters;
			// Each filter adds two entries, its display name and its pattern. A type with two
			// filters yields "NameA|PatternA|NameB|PatternB" after the join below, the alternating
			// label and pattern layout the Filter property expects.
			for (int i = 0; i < choices.Length; i++)
			{
				var filter = choices[i];
				filters.Add(filter.DisplayName);
				// Each stored extension gets a leading asterisk, and the results are joined with
				// semicolons into one pattern covering all of that filter's extensions.
				filters.Add(String.Join(";", filter.Extensions.Select(CommonFileDialogFilterSelectMethod).ToArray()));
			}
			dialog.Filter = String.Join("|", filters.ToArray());

			switch (dialogMode)
			{
				case FileDialogMode.Open:
					break;
				case FileDialogMode.Save:
					break;
				// The as-cast cannot yield null here because the OpenMultiple branch above created
				// an OpenFileDialog.
				case FileDialogMode.OpenMultiple:
					(dialog as Microsoft.Win32.OpenFileDialog).Multiselect = true;
					break;
			}
			dialog.Title = title;
			dialog.InitialDirectory = initialDirectory;
			// An empty string is turned into null, so types without a default extension leave
			// DefaultExt unset.
			dialog.DefaultExt = String.IsNullOrEmpty(info.DefaultExtension) ? null : info.DefaultExtension;
			// Blocks until the user closes the dialog and returns a nullable bool. Only true
			// counts as a choice, so false or null both fall through to the null return.
			bool? result = dialog.ShowDialog();
			if (result == true)
			{
				// Open and Save wrap the single FileName in a one-element array so that callers
				// handle every mode the same way.
				switch (dialogMode)
				{
					case FileDialogMode.Open:
					case FileDialogMode.Save:
						return new string[] { dialog.FileName };
					case FileDialogMode.OpenMultiple:
						return (dialog as Microsoft.Win32.OpenFileDialog).FileNames;
				}
			}
			return null;
		}

		/// <summary>
		/// Displays a folder browser dialog for when we need the user to pick where something should be saved.
		/// </summary>
		public static string ShowFolderBrowserDialog(bool showNewFolderButton)
		{
			// Unlike ShowDialog, this sets no filters or start folder and returns one path rather
			// than an array.
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = MyFamilyTreeLocalization.Properties.Resources.FileDialog_SelectAFolderXP;
			dialog.ShowNewFolderButton = showNewFolderButton;
			// Any result other than OK, such as Cancel, gives null.
			var result = dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				return dialog.SelectedPath;
			}
			return null;
		}

		/// <summary>
		/// Prefixes an asterisk to one extension. It serves as the Select projection when building
		/// each filter's pattern.
		/// </summary>
		static string CommonFileDialogFilterSelectMethod(string x)
		{
			return "*" + x;
		}
	}
}

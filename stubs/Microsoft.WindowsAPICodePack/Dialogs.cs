// Stands in for the Windows API Code Pack's CommonFileDialogFilter: a display name with its list
// of file extensions.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
	public class CommonFileDialogFilter
	{
		/// <summary>
		/// Takes the extensions as one list separated by ";" or ",", such as "*.ftb;*.eftb"; the
		/// wildcard is dropped, so each extension keeps its dot (".ftb").
		/// </summary>
		public CommonFileDialogFilter(string rawDisplayName, string extensionList)
		{
			DisplayName = rawDisplayName;
			Extensions = new Collection<string>();
			foreach (string part in extensionList.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string extension = part.Trim().TrimStart('*');
				if (extension.Length > 0)
					Extensions.Add(extension);
			}
		}

		public string DisplayName { get; set; }

		public Collection<string> Extensions { get; private set; }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Windows;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Read a GEDCOM file and create a MyFamilyTree document.
	/// </summary>
	public partial class GedcomImport
	{
		/// <summary>
		/// Determine the character set encoding of a GEDCOM file.
		/// A user option for the encoding takes precedence. Otherwise the Byte Order Mark is checked,
		/// and if there is none, the first bytes and the CHAR tag of the file are examined.
		/// 
		/// Microsoft encodings:
		/// (Unicode)				FF FE
		/// (Unicode Big-Endian)	FE FF
		/// UTF-8					EF BB BF
		/// </summary>
		/// <param name="gedcomFilePath">
		/// Full path of the GEDCOM file.
		/// </param>
		/// <param name="encodingOption">
		/// User option for setting the file encoding.
		/// </param>
		/// <returns>
		/// The character set encoding of the file.
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Encoding GetFileEncoding(string gedcomFilePath, Encoding encodingOption)
		{
			if (encodingOption != null)
				return encodingOption;
			
			// Only six bytes are needed: enough for a three-byte BOM or for the first three
			// characters of the header when each takes two bytes.
			byte[] b = new byte[6];
			using (FileStream fs = new FileStream(gedcomFilePath, FileMode.Open, FileAccess.Read))
			{
				int bytesNeeded = 6;
				int p = 0;
				
				// A single Read may return fewer bytes than asked for, so reading repeats until
				// six bytes arrive or the stream ends; a shorter file leaves the rest of the
				// buffer zero.
				while (bytesNeeded > 0)
				{
					int n = fs.Read(b, p, bytesNeeded);
					if (n == 0)
						break;
					
					p += n;
					bytesNeeded -= n;
				}
			}
			
			// The CHAR value is read before any byte test, so the file is always opened a second
			// time here, even when a BOM decides the result.
			string charSet = FindTag(gedcomFilePath, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41474)).ToUpperInvariant();
			
			if (b[0] == 0xef && b[1] == 0xbb && b[2] == 0xbf)
				return Encoding.UTF8;
			
			if (b[0] == 0xff && b[1] == 0xfe)
				return Encoding.Unicode;
			
			if (b[0] == 0xfe && b[1] == 0xff)
				return Encoding.BigEndianUnicode;
			
			// No BOM but a zero before each character of the header start means two-byte
			// big-endian text; the reverse order below means little-endian.
			if (b[0] == 0 && b[1] == 48 && b[2] == 0 && b[3] == 32 && b[4] == 0 && b[5] == 72)
				return Encoding.BigEndianUnicode;
			
			if (b[0] == 48 && b[1] == 0 && b[2] == 32 && b[3] == 0 && b[4] == 72 && b[5] == 0)
				return Encoding.Unicode;
			
			// Single-byte text whose header starts as expected is resolved by its CHAR value; an
			// unmatched value falls back to UTF-8.
			if (b[0] == 48 && b[1] == 32 && b[2] == 72)
			{
				if (charSet == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41490))
					return new AnselEncoding();
				
				if (charSet == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41504))
					return Encoding.UTF8;
				
				if (charSet == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41518))
					return Encoding.ASCII;
				
				if (charSet == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41532))
					return Encoding.Default;
				
				return Encoding.UTF8;
			}
			
			// Anything that matches none of the patterns is read with the system's default code
			// page.
			return Encoding.Default;
		}
		
		/// <summary>
		/// Find a top level tag in a GEDCOM file.
		/// Used to find the character set of the file, but can be used to find other tags as well.
		/// </summary>
		/// <param name="fileName">
		/// Full path of the GEDCOM file.
		/// </param>
		/// <param name="tag">
		/// Tag to search for.
		/// </param>
		/// <returns>
		/// Value of the tag, trimmed.
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static string FindTag(string fileName, string tag)
		{
			// The reader detects a BOM itself, so the tag search works on two-byte files as well
			// as single-byte ones.
			using (StreamReader sr = new StreamReader(fileName, true))
			{
				string contents = String.Empty;
				// Reading stops at the first line that starts with the tag; if none does, contents
				// keeps the last line read.
				while (sr.Peek() >= 0)
				{
					contents = sr.ReadLine();
					if (contents.StartsWith(tag, StringComparison.Ordinal))
						break;
				}
				
				sr.DiscardBufferedData();
				
				// An empty file or an empty last line gives the same fallback value as a missing
				// tag.
				if (String.IsNullOrEmpty(contents))
					return ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41544);
				
				// All occurrences of the tag text are removed, not just the leading one, before
				// trimming.
				if (contents.Contains(tag))
					return contents.Replace(tag, String.Empty).Trim();
				
				return ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41544);
			}
		}
		
		/// <summary>
		/// Check if a multimedia file reference could be a filename.
		/// If the file does not exist, it is searched for in the folder of the GEDCOM file
		/// and in its subfolders.
		/// </summary>
		/// <param name="m">
		/// Multimedia link containing the multimedia file reference.
		/// </param>
		/// <returns>
		/// Returns false if the file reference is not found, true if the file reference is (valid or renamed).
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static bool CheckFileExists(MultimediaLink m)
		{
			if (string.IsNullOrWhiteSpace(m.MultimediaFileReference))
				return false;
			
			if (File.Exists(m.MultimediaFileReference))
				return true;
			
			// Searching relies on the static gedcomFile, which must be set before media links are
			// checked.
			string searchPath = Path.GetDirectoryName(gedcomFile);
			string[] filePath = System.IO.Directory.GetFiles(searchPath, Path.GetFileName(m.MultimediaFileReference), SearchOption.TopDirectoryOnly);
			
			if (filePath.Length == 0)
			{
				// Only one level of subfolders is searched, and the first folder holding a file of
				// that name wins.
				string[] directories = System.IO.Directory.GetDirectories(searchPath, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41574), SearchOption.TopDirectoryOnly);
				for (int i = 0; i < directories.Length; i++)
				{
					string dir = directories[i];
					filePath = System.IO.Directory.GetFiles(dir, Path.GetFileName(m.MultimediaFileReference), SearchOption.TopDirectoryOnly);
					if (filePath.Length > 0)
						break;
				}
			}
			
			if (filePath.Length > 0)
			{
				// The link is rewritten to the found full path, so callers see the corrected
				// reference after a true result.
				m.MultimediaFileReference = filePath[0];
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Log unsupported GEDCOM tags.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void LogUnsupportedLine()
		{
			// Every log method returns early when logging is off, so tw is only touched when log
			// was true at StartImportLog.
			if (!log)
				return;
			
			GedcomImport.tw.WriteLine(string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41580), lineNumber, gedline.Level, gedline.Tag, gedline.Data));
		}
		
		/// <summary>
		/// Log import messages.
		/// </summary>
		/// <param name="message">
		/// The message to be logged.
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void LogMessage(string message)
		{
			if (!log)
				return;
			
			GedcomImport.tw.WriteLine(string.Format(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41630), lineNumber, gedline.Level, gedline.Tag, gedline.Data, message));
		}
		
		/// <summary>
		/// Close the import log file.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void CloseImportLog()
		{
			if (!log)
				return;
			
			GedcomImport.tw.Close();
		}
		
		/// <summary>
		/// Start the import log file.
		/// </summary>
		/// <param name="gedcomFilePath">
		/// Full path of the GEDCOM file.
		/// Used to generate the full path of the log file.
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void StartImportLog(string gedcomFilePath)
		{
			if (!log)
				return;
			// The log goes to the local application data folder, named after the GEDCOM file, and
			// any earlier log of that name is overwritten.
			GedcomImport.tw = new StreamWriter(FoldersManager.GetLocalApplicationDataPath(Path.GetFileNameWithoutExtension(gedcomFilePath) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41692)), false, Encoding.UTF8);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GedcomImport()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static GedcomImport()
		{
			// These maps and lists are static, so their contents are shared by every GedcomImport
			// instance in the process.
			GedcomImport.personIdMap = new Dictionary<string, string>();
			GedcomImport.sourceIdMap = new Dictionary<string, string>();
			GedcomImport.familyIdMap = new Dictionary<string, string>();
			GedcomImport.noteIdMap = new Dictionary<string, string>();
			GedcomImport.repositoryIdMap = new Dictionary<string, string>();
			GedcomImport.objectIdMap = new Dictionary<string, string>();
			GedcomImport.adopFamMap = new Dictionary<string, string>();
			GedcomImport.adopPediMap = new Dictionary<string, string>();
			GedcomImport.families = new List<Fam>();
			GedcomImport.readNewLine = true;
			GedcomImport.nextRecord = false;
			GedcomImport.log = false;
		}
	}
}

using System;
using System.IO;
using System.IO.Packaging;
using System.Net.Mime;
using System.Security;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Writes a folder as a family file (an Open Packaging Conventions package, one part per
	/// file) and extracts it again. With a password the whole package is encrypted through
	/// FileEncryption.
	/// </summary>
	internal static class OPCUtility
	{
		/// <summary>
		/// Packs every file under folder into packageFileName, encrypted when a password is given.
		/// </summary>
		internal static void CreatePackage(string packageFileName, string folder, SecureString password)
		{
			bool encrypted = password != null && password.Length > 0;
			string packagePath = encrypted ? FoldersManager.GetTempFileName(packageFileName) : packageFileName;

			// The open family file is kept locked between saves; it is written here.
			LockHandler.UnlockFile();
			try
			{
				using (Package package = Package.Open(packagePath, FileMode.Create))
				{
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						string relativePath = file.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
						Uri partUri = PackUriHelper.CreatePartUri(new Uri(relativePath.Replace('\\', '/'), UriKind.Relative));
						PackagePart part = package.CreatePart(partUri, MediaTypeNames.Application.Octet, CompressionOption.Maximum);
						using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						using (Stream target = part.GetStream())
						{
							source.CopyTo(target);
						}
					}
				}

				if (encrypted)
				{
					FileEncryption.EncryptFile(packagePath, packageFileName, password);
				}
			}
			finally
			{
				if (encrypted)
				{
					FoldersManager.TryDeleteFile(packagePath);
				}
			}
		}

		/// <summary>
		/// Extracts every file of the package into folder.
		/// </summary>
		internal static void ExtractPackage(string packageFileName, string folder)
		{
			ExtractPackage(packageFileName, folder, null);
		}

		/// <summary>
		/// Extracts every file of the package into folder, decrypting it first when a password is
		/// given. A wrong password throws, and nothing is extracted.
		/// </summary>
		internal static void ExtractPackage(string packageFileName, string folder, SecureString password)
		{
			bool encrypted = password != null && password.Length > 0;
			string packagePath = packageFileName;
			try
			{
				if (encrypted)
				{
					packagePath = FoldersManager.GetTempFileName(packageFileName);
					FileEncryption.DecryptFile(packageFileName, packagePath, password);
				}

				// The open family file may be locked for writing (LockHandler); it is still read.
				using (FileStream stream = new FileStream(packagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
				{
					foreach (PackagePart part in package.GetParts())
					{
						string relativePath = Uri.UnescapeDataString(part.Uri.OriginalString).TrimStart('/');
						string target = Path.Combine(folder, relativePath.Replace('/', Path.DirectorySeparatorChar));
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						using (Stream source = part.GetStream(FileMode.Open, FileAccess.Read))
						using (FileStream destination = new FileStream(target, FileMode.Create, FileAccess.Write))
						{
							source.CopyTo(destination);
						}
					}
				}
			}
			finally
			{
				if (encrypted)
				{
					FoldersManager.TryDeleteFile(packagePath);
				}
			}
		}
	}
}

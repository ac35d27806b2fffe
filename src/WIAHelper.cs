/*
 * Wraps Windows Image Acquisition (WIA) for scanning and printing images. A registry check comes
 * first in every path. IsScannerConnected runs it before looking for a scanner. ScanDocument runs
 * only when a scanner connects. PrintSingleDocument uses the check to choose between the WIA photo
 * printing wizard and a shell print verb. A scan is saved to a temporary .jpg whose path is
 * returned, and an empty string means nothing was scanned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using MessageBox;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Diagnostics;
using System.Printing;

namespace Telvozo.MyFamilyTree
{
	public static class WIAHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean IsWIA20Installed()
		{
			// Walks ClassesRoot\CLSID down to the class's VersionIndependentProgID key one level
			// at a time, stopping at the first missing level; the key's default value must end
			// with WiaDevMgr, ignoring case, to return true.
			var regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default)
				.OpenSubKey("CLSID");
			if (regKey != null)
				regKey = regKey.OpenSubKey("{3AE51C0F-58AF-11D5-97EA-00C04F71ACB4}");
			if (regKey != null)
				regKey = regKey.OpenSubKey("VersionIndependentProgID");
			if (regKey == null || regKey.GetValue("") == null)
				return false;

			if (regKey.GetValue("").ToString().EndsWith("WiaDevMgr", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean IsScannerConnected()
		{
			if (IsWIA20Installed())
			{
				var manager = new WIA.DeviceManager();
				// search all wia devices
				foreach (WIA.DeviceInfo wiaDevice in manager.DeviceInfos)
				{
					// The first scanner found decides the result: connecting returns true, and a
					// failed connection returns false without trying later scanners.
					if (wiaDevice.Type == WIA.WiaDeviceType.ScannerDeviceType)
					{
						try
						{
							wiaDevice.Connect();
						}
						catch
						{
							return false;
						}
						return true;
					}
				}
			}
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static String ScanDocument()
		{
			if (!IsScannerConnected())
			{
				// Reports the problem in a dialog and returns an empty path instead of throwing,
				// so callers must test for an empty string.
				MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_NoScannerConnected, Telvozo.MyFamilyTreeLocalization.Properties.Resources.Dialogs_Scanner, MessageBoxButton.OK, MessageBoxImage.Error);
				return String.Empty;
			}

			try
			{
				WIA.CommonDialog wiaCommonDialog = new WIA.CommonDialog();
			    WIA.ImageFile wiaImage = wiaCommonDialog.ShowAcquireImage(WIA.WiaDeviceType.ScannerDeviceType, WIA.WiaImageIntent.UnspecifiedIntent, WIA.WiaImageBias.MaximizeQuality, "{00000000-0000-0000-0000-000000000000}", false, true, false);
				// A null image means the acquire dialog was closed without scanning, which falls
				// through to the empty return.
				if (wiaImage != null)
				{
					String fileName = FoldersManager.GetTempFileName(".jpg");

					wiaImage.SaveFile(fileName);
					return fileName;
				}
			}
			catch
			{
				// Any WIA failure, including one while saving the file, also yields an empty path.
				return string.Empty;
			}
			return String.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PrintSingleDocument(string fileName)
		{
			WIA.CommonDialog wiaCommonDialog;
			WIA.Vector vector;
			string verb;
			ProcessStartInfo info;
			PrintDialog printDialog;

			if (IsWIA20Installed())
			{
				wiaCommonDialog = new WIA.CommonDialog();
				vector = new WIA.Vector();
				object item = fileName;
				// The wizard takes a WIA vector of file paths passed by ref as an object, so the
				// single path is wrapped first.
				vector.Add(ref item, 0);
				object files = vector;
				wiaCommonDialog.ShowPhotoPrintingWizard(ref files);
				return;
			}

			string filePath = fileName;
			info = new ProcessStartInfo(filePath);
			List<String> verbs = new List<String>(info.Verbs);
			// If the file's shell association offers neither verb, the file cannot be printed this
			// way and the method returns silently.
			if (!verbs.Contains("print", StringComparer.OrdinalIgnoreCase) && !verbs.Contains("printto", StringComparer.OrdinalIgnoreCase))
				return;

			// Supported image types use print; other files use printto, which needs a printer name
			// taken from the print dialog.
			verb = FileExtensions.IsImageFileSupported(filePath) ? "print" : "printto";
			printDialog = new PrintDialog();
			if (verb == "printto")
			{
				bool? result = printDialog.ShowDialog();
				// If the dialog is cancelled, nothing is printed.
				if (result.GetValueOrDefault() && result.HasValue)
				{
					// The queue name is quoted so a name containing spaces stays one argument.
					info.Arguments = "\"" + printDialog.PrintQueue.FullName + "\"";
				}
				else
					return;
			}

			info.Verb = verb;
			info.UseShellExecute = true;
			info.CreateNoWindow = true;
			info.ErrorDialog = false;
			info.WindowStyle = ProcessWindowStyle.Minimized;
			try
			{
				// Launch failures are ignored, so the caller gets no signal when printing does not
				// start.
				Process.Start(info);
			}
			catch { }
		}
	}
}

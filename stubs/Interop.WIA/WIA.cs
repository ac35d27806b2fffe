// Stands in for the WIA interop assembly (Windows Image Acquisition automation, wiaaut.dll): only
// the scanning and photo printing calls the program makes. The interfaces are called through
// IDispatch by member name, so the interface id asked for is IDispatch's own, which every WIA
// automation object answers; the classes behind "new" create the WIA objects by their ProgIDs.
// Where WIA is not installed nothing can be created, and the program finds no scanner.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace WIA
{
	public enum WiaDeviceType
	{
		ScannerDeviceType = 1,
	}

	public enum WiaImageIntent
	{
		UnspecifiedIntent = 0,
	}

	public enum WiaImageBias
	{
		MaximizeQuality = 131072,
	}

	internal static class Automation
	{
		internal const string IDispatch = "00020400-0000-0000-C000-000000000046";

		internal static object Create(string progId)
		{
			return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
		}
	}

	[ComImport, Guid(Automation.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(DeviceManagerClass))]
	public interface DeviceManager
	{
		IEnumerable DeviceInfos { get; }
	}

	[ComImport, Guid(Automation.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface DeviceInfo
	{
		WiaDeviceType Type { get; }

		object Connect();
	}

	[ComImport, Guid(Automation.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CommonDialogClass))]
	public interface CommonDialog
	{
		ImageFile ShowAcquireImage(WiaDeviceType DeviceType, WiaImageIntent Intent, WiaImageBias Bias, string FormatID, bool AlwaysSelectDevice, bool UseCommonUI, bool CancelError);

		void ShowPhotoPrintingWizard(ref object Files);
	}

	[ComImport, Guid(Automation.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ImageFile
	{
		void SaveFile(string Filename);
	}

	[ComImport, Guid(Automation.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(VectorClass))]
	public interface Vector
	{
		void Add(ref object Value, int Index);
	}

	public class DeviceManagerClass : DeviceManager
	{
		private readonly DeviceManager _manager = (DeviceManager)Automation.Create("WIA.DeviceManager");

		public IEnumerable DeviceInfos
		{
			get { return _manager.DeviceInfos; }
		}
	}

	public class CommonDialogClass : CommonDialog
	{
		private readonly CommonDialog _dialog = (CommonDialog)Automation.Create("WIA.CommonDialog");

		public ImageFile ShowAcquireImage(WiaDeviceType DeviceType, WiaImageIntent Intent, WiaImageBias Bias, string FormatID, bool AlwaysSelectDevice, bool UseCommonUI, bool CancelError)
		{
			return _dialog.ShowAcquireImage(DeviceType, Intent, Bias, FormatID, AlwaysSelectDevice, UseCommonUI, CancelError);
		}

		public void ShowPhotoPrintingWizard(ref object Files)
		{
			// A vector made with "new" holds the WIA vector, which is what the wizard takes.
			object files = Files is VectorClass ? ((VectorClass)Files).Items : Files;
			_dialog.ShowPhotoPrintingWizard(ref files);
		}
	}

	public class VectorClass : Vector
	{
		internal readonly Vector Items = (Vector)Automation.Create("WIA.Vector");

		public void Add(ref object Value, int Index)
		{
			Items.Add(ref Value, Index);
		}
	}
}

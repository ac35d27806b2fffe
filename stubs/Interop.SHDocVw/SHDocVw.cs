// Stands in for the SHDocVw interop assembly (Microsoft Internet Controls): only the
// IWebBrowser2.ExecWB call the report printing makes, with its two enumerations.
using System.Runtime.InteropServices;

namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_PRINT = 6,
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_PROMPTUSER = 1,
	}

	/// <summary>
	/// The browser's automation interface, called through IDispatch, so only the members used
	/// are declared.
	/// </summary>
	[ComImport]
	[Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWebBrowser2
	{
		[DispId(0x1F6)]
		void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, [In, Optional] ref object pvaIn, [In, Out, Optional] ref object pvaOut);
	}
}

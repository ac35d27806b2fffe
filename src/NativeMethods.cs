using System;
using System.Runtime.InteropServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Windows functions the helpers call.
    /// </summary>
    internal static partial class NativeMethods
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// GetSystemMetrics asked for the digitizer's capabilities.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        internal static extern int GetDigitizerCapabilities(DigitizerIndex index);

        /// <summary>
        /// Tells whether the machine has a connection to the internet and of which kind.
        /// </summary>
        [DllImport("wininet.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InternetGetConnectedState(ref ConnectionState lpdwFlags, int dwReserved);
    }

    /// <summary>
    /// The connection flags InternetGetConnectedState fills in (INTERNET_CONNECTION_*).
    /// </summary>
    [Flags]
    internal enum ConnectionState
    {
        Modem = 0x01,
        Lan = 0x02,
        Proxy = 0x04,
        RasInstalled = 0x10,
        Offline = 0x20,
        Configured = 0x40
    }

    /// <summary>
    /// The GetSystemMetrics index that reports the digitizer.
    /// </summary>
    internal enum DigitizerIndex
    {
        SmDigitizer = 94
    }

    /// <summary>
    /// The digitizer capability flags (NID_MULTI_INPUT, NID_READY).
    /// </summary>
    [Flags]
    internal enum DigitizerStatus
    {
        MultiInput = 0x40,
        StackReady = 0x80
    }
}

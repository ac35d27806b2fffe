/*
 * Saves a window's Win32 placement to one string and restores it through NativeMethods'
 * GetWindowPlacement and SetWindowPlacement. The string has six '|' separated fields, and POINT
 * and RECT write their own text, with RECT as four ';' separated numbers. On parsing, the saved
 * normal rectangle is replaced by a centred default on the main window's monitor when it misses
 * that monitor's working area, or on first run. Both directions read the window handle through
 * WindowInteropHelper, so the window needs a created handle.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Positions a Window on the last known screen with it's original size. This class can be
	/// used to mimic Visual Studio behavior.
	/// </summary>
	public static class WindowPlacementHelper
	{
		#region Properties
        
		/// <summary>
		/// These are the Win32 ShowCmd values for normal and minimized display.
		/// </summary>
		private const int ShowNormal = 1;
		private const int ShowMinimized = 2;

		#endregion

		/// <summary>
		/// Loads and parses the window placement settings and applies it to the specified window.
		/// </summary>
		/// <param name="window">Window to apply the placement to.</param>
		/// <param name="setting">UserProfile setting that  contains placement information.</param>
		public static void LoadWindowPlacementFromSettings(
			this Window window, string setting)
		{
			// A null or empty setting leaves the window where it is.
			if (string.IsNullOrEmpty(setting))
			{
				return;
			}

			// A string without six fields parses to a zeroed struct, while a bad number makes
			// int.Parse throw, and nothing here catches it.
			WINDOWPLACEMENT wp = WINDOWPLACEMENT.Parse(setting);

			// SetWindowPlacement expects Length to be the struct size, so it is recomputed rather
			// than trusted from the string. A saved minimized state is turned into normal so the
			// window never reopens minimized.
			wp.Length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			wp.Flags = 0;
			wp.ShowCmd = wp.ShowCmd == ShowMinimized ? ShowNormal : wp.ShowCmd;

			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			NativeMethods.SetWindowPlacement(hwnd, ref wp);
		}

		/// <summary>
		/// Saves the placements and size the specified window in a single string setting.
		/// </summary>
		/// <param name="window">Window to save the placement from.</param>
		/// <returns>A formatted string that holds the window placement.</returns>
		public static string SaveWindowPlacementToSettings(this Window window)
		{
			WINDOWPLACEMENT wp;

			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			NativeMethods.GetWindowPlacement(hwnd, out wp);

			return wp.ToString();
		}
	}

	[Serializable]
	internal struct WINDOWPLACEMENT
	{
		public int Length;
		public int Flags;
		public int ShowCmd;
		public POINT MinPosition;
		public POINT MaxPosition;
		public RECT NormalPosition;

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"{0}|{1}|{2}|{3}|{4}|{5}",
				this.Length,
				this.Flags,
				this.ShowCmd,
				this.MinPosition,
				this.MaxPosition,
				this.NormalPosition);
		}

		public static WINDOWPLACEMENT Parse(string s)
		{
			string[] s2 = s.Split('|');

			if (s2.Length != 6)
			{
				return default(WINDOWPLACEMENT);
			}

			int length = int.Parse(s2[0], CultureInfo.InvariantCulture);
			int flags = int.Parse(s2[1], CultureInfo.InvariantCulture);
			int showCmd = int.Parse(s2[2], CultureInfo.InvariantCulture);
			POINT minPosition = POINT.Parse(s2[3]);
			POINT maxPosition = POINT.Parse(s2[4]);
			RECT normalPosition = RECT.Parse(s2[5]);

			Rectangle rect = new Rectangle(normalPosition.Left, normalPosition.Top, normalPosition.Width, normalPosition.Height);

			// The monitor is taken from the application's main window, not from the window being
			// restored, so MainWindow must already exist.
			IntPtr hwnd = new WindowInteropHelper((Window)Application.Current.MainWindow).Handle;
			//ウィンドウハンドルからモニターを取得 現在のモニタから座標が離れている場合に再設定できる
			System.Windows.Forms.Screen monitor = System.Windows.Forms.Screen.FromHandle(hwnd);
			//モニタから作業領域のサイズを取得する マルチモニタならFromHandle/FromPointでモニタに対応したインスタンスを取得する

			if (!(monitor.WorkingArea.IntersectsWith(rect)) || Properties.Settings.Default.FirstRun)
			{
				// The default keeps a 15% margin left and right and a 10% margin top and bottom of
				// the working area's size.
				int left = (int)(monitor.WorkingArea.Width * 0.15);
				int top = (int)(monitor.WorkingArea.Height * 0.1);
				int width = (int)(monitor.WorkingArea.Width - left - left);
				int height = (int)(monitor.WorkingArea.Height - top - top);

				// The last two arguments are the right and bottom edges, so the Width and Height
				// fields hold edges here. For example, a 1920x1080 area gives left 288, top 108,
				// width 1344, height 864, and RECT(288,108,1632,972).
				normalPosition = new RECT(left, top, left + width, top + height);
			}

			// Length, Flags and ShowCmd are copied from the string, and
			// LoadWindowPlacementFromSettings then overwrites Length and Flags.
			return new WINDOWPLACEMENT
			{
				Length = length,
				Flags = flags,
				ShowCmd = showCmd,
				MinPosition = minPosition,
				MaxPosition = maxPosition,
				NormalPosition = normalPosition
			};
		}
	}

    [Serializable]
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public RECT(int left, int top, int width, int height)
        {
            this.Left = left;
            this.Top = top;
            this.Width = width;
            this.Height = height;
        }

        public override string ToString()
        {
            // The ';' separator keeps the rectangle inside a single '|' field of the placement
            // string.
            return string.Format(CultureInfo.InvariantCulture,
                "{0};{1};{2};{3}", this.Left, this.Top,
                this.Width, this.Height);
        }

        /// <summary>
        /// Caches the parse delegate, which is created on the first Parse call.
        /// </summary>
        private static Converter<string, int> converter;

        public static RECT Parse(string s)
        {
            int[] v;
            RECT r;

            // RemoveEmptyEntries drops empty pieces, so "1;;2;3;4" still yields four values. A
            // non-number throws FormatException, and any count other than four returns a zeroed
            // RECT.
            v = Array.ConvertAll(
                s.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries),
                converter ?? (converter = x => int.Parse(x, CultureInfo.InvariantCulture)));

            if (v.Length == 4)
            {
                return new RECT(v[0], v[1], v[2], v[3]);
            }

            r = default(RECT);
            return r;
        }
    }
}

/*
 * Reports facts about the running operating system: its bitness, a display name, its service pack,
 * its version numbers, and whether it is at least a given Windows release. Every public property
 * reads Environment.OSVersion again on each access, passes it as object through small internal
 * helpers that cast it back to OperatingSystem or Version, and reads one member. The "RunningOn"
 * checks pair a Win32NT platform test with a comparison against a fixed major.minor Version.
 * Nothing is cached or shared between members, so they can be called in any order.
 */
using System;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// OS情報用クラス。
	/// </summary>
	public static class OSInfo
	{
		/// <summary>
		/// OSビットを取得する。
		/// </summary>
		public static int Bits
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ if(IsOs64Bit()){return 64;}else{return 32;} }
		}

		/// <summary>
		/// OS名を取得する。
		/// </summary>
		public static string Name
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ string name=string.Empty;
				// GetOSVersion returns object, so the value is cast here once, and this same
				// instance is reused for every lookup in the getter.
				System.OperatingSystem os=(System.OperatingSystem)GetOSVersion();
				// Any platform other than Win32NT returns the empty string before any version
				// number is read.
				if(GetPlatform(os)!=PlatformID.Win32NT){return name;}
				// Only majors 5 and 6 have cases below; any other major, such as 10, leaves the
				// name empty.
				int major=GetMajor(GetVersion(os));
				switch(major)
				{ case 5:
						switch(GetMinor(GetVersion(os)))
						{ case 1:name="Microsoft Windows XP";break;
							// Version 5.2 gives this generic name, while 5.0 or any other minor
							// under major 5 matches no case and stays empty.
							case 2:name="Microsoft Windows";break; }
						break;
					case 6:
						// For example, 6.1 maps to "Windows 7"; a minor above 3 matches no case
						// and leaves the name empty.
						switch(GetMinor(GetVersion(os)))
						{ case 0:name="Windows Vista";break;case 1:name="Windows 7";break;case 2:name="Windows 8";break;
							case 3:name="Windows 8.1";break; }
						break;
				}
				// An empty result means either a non-NT platform or a major.minor pair with no
				// case above.
				return name; }
		}

		/// <summary>
		/// サービスパックを取得する。
		/// </summary>
		public static string ServicePack
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return (string)(GetServicePack(GetOSVersion()));}
		}

		/// <summary>
		/// OSビルドバージョンを取得する。
		/// </summary>
		public static int BuildVersion
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetBuild(GetVersion(GetOSVersion()));}
		}

		/// <summary>
		/// OSバージョン文字列を取得する。
		/// </summary>
		public static string VersionString
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return (GetVersion(GetOSVersion())).ToString();}
		}

		/// <summary>
		/// OSバージョンを取得する。
		/// </summary>
		public static Version Version
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return (Version)(GetVersion(GetOSVersion()));}
		}

		/// <summary>
		/// OS主バージョン番号を取得する。
		/// </summary>
		public static int MajorVersion
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetMajor(GetVersion(GetOSVersion()));}
		}

		/// <summary>
		/// OS副バージョン番号を取得する。
		/// </summary>
		public static int MinorVersion
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetMinor(GetVersion(GetOSVersion()));}
		}

		/// <summary>
		/// OSリビジョンバージョン番号を取得する。
		/// </summary>
		public static int RevisionVersion
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetRevision(GetVersion(GetOSVersion()));}
		}

		/// <summary>
		/// プログラムを実行しているOSが、XP以降であるかを取得する。
		/// </summary>
		public static bool RunningOnXP
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetPlatform(GetOSVersion())==PlatformID.Win32NT&&CompareVersion(GetVersion(GetOSVersion()),new Version(5,1))>=0; }
		}

		/// <summary>
		/// プログラムを実行しているOSが、VISTA以降であるかを取得する。
		/// </summary>
		public static bool RunningOnVista
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetPlatform(GetOSVersion())==PlatformID.Win32NT&&GetMajor(GetVersion(GetOSVersion()))>=6; }
		}

		/// <summary>
		/// プログラムを実行しているOSが、Window7以降であるかを取得する。
		/// </summary>
		public static bool RunningOnWin7
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetPlatform(GetOSVersion())==PlatformID.Win32NT&&CompareVersion(GetVersion(GetOSVersion()),new Version(6,1))>=0;}
		}

		/// <summary>
		/// プログラムを実行しているOSが、Window8以降であるかを取得する。
		/// </summary>
		public static bool RunningOnWin8
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetPlatform(GetOSVersion())==PlatformID.Win32NT&&CompareVersion(GetVersion(GetOSVersion()),new Version(6,2))>=0;}
		}

		/// <summary>
		/// プログラムを実行しているOSが、Window8.1以降であるかを取得する。
		/// </summary>
		public static bool RunningOnWin81
		{ [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GetPlatform(GetOSVersion())==PlatformID.Win32NT&&CompareVersion(GetVersion(GetOSVersion()),new Version(6,3))>=0;}
		}

		/// <summary>
		/// Reports the bitness of the operating system rather than of the process, so a 32-bit
		/// process on a 64-bit OS still makes Bits return 64.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsOs64Bit(){return Environment.Is64BitOperatingSystem;}

		/// <summary>
		/// Returned as object, so each caller casts it back; each call reads the current value
		/// again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOSVersion(){return Environment.OSVersion;}

		/// <summary>
		/// The argument must be an OperatingSystem; any other type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static PlatformID GetPlatform(object os){return ((System.OperatingSystem)os).Platform;}

		/// <summary>
		/// Returns the Version as object; GetMajor, GetMinor, GetBuild, GetRevision and
		/// CompareVersion cast it back.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetVersion(object os){return ((System.OperatingSystem)os).Version;}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetMajor(object version){return ((System.Version)version).Major;}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetMinor(object version){return ((System.Version)version).Minor;}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetServicePack(object os){return ((System.OperatingSystem)os).ServicePack;}

		/// <summary>
		/// Version.Build is -1 when the version has no build component.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetBuild(object version){return ((System.Version)version).Build;}

		/// <summary>
		/// Version.Revision is -1 when the version has no revision component.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetRevision(object version){return ((System.Version)version).Revision;}

		/// <summary>
		/// Compares component by component, and an undefined build counts as lower than any defined
		/// one, so 6.1.7601 compared with new Version(6,1) is positive and RunningOnWin7 is true,
		/// while 6.0.6002 compared with 6.1 is negative.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int CompareVersion(object version,object other){return ((System.Version)version).CompareTo((System.Version)other);}
	}
}

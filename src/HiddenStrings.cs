// Stand-in: the program hides its own strings behind these calls. This file decodes nothing:
// every hidden string is "", every hidden flag is false, Resources.F returns its argument and the
// start-up hooks do nothing.

namespace ef1Bjw6JxXAGX04dxe
{
	internal static class eYgJk0MPml23SOq7Fh
	{
		internal static string eyj01t0av(int id)
		{
			return "";
		}

		internal static bool eiHO8S4Gj(int id)
		{
			return false;
		}
	}
}

namespace eBEFSiQ1oNwhUa8Ijh
{
	internal static class eEUDWpgeHRwFyCfRQD
	{
		internal static void kwt()
		{
		}
	}
}

namespace Telvozo.MyFamilyTree
{
	internal static class ProtectedStrings
	{
		internal static string Get(int id)
		{
			return "";
		}
	}

	public partial class DataCollection
	{
		private static class Resources
		{
			internal static string F(string value)
			{
				return value;
			}
		}
	}

	public partial class DateTimePattern
	{
		static void InitializeInstance(DateTimePattern instance)
		{
		}
	}

	public partial class PhotoCaptureDialog
	{
		static void InitializeInstance(PhotoCaptureDialog instance)
		{
		}
	}

	public partial class FamilyDataView
	{
		static void PrepareView(FamilyDataView instance)
		{
		}
	}

	public partial class SaveAsDialog
	{
		static void PrepareDialog(SaveAsDialog instance)
		{
		}
	}
}

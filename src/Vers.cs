using System.Reflection;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The version of the running program, written into the files it saves.
	/// </summary>
	public sealed class Vers
	{
		private static Vers _instance;

		public static Vers Instance { get { return _instance ?? (_instance = new Vers()); } }

		public string Version { get; private set; }

		private Vers()
		{
			Version = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);
		}
	}
}

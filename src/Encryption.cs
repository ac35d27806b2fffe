using System.Text;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The key and salt of the family data file inside the package: the phrases the save
	/// encrypts it with (DataCollection.SaveFamily), so that opening derives the same key.
	/// </summary>
	internal static class Encryption
	{
		internal static readonly byte[] AppKey = Encoding.UTF8.GetBytes(Properties.Resources.Passphrase);

		internal static readonly byte[] Salt = Encoding.UTF8.GetBytes(Properties.Resources.Initphrase);
	}
}

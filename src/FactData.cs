/*
 * Gathers the GEDCOM tags that facts are matched against.
 */
namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The GEDCOM tags of the facts the model treats specially.
	/// </summary>
	public static class FactData
	{
		/// <summary>
		/// The first four tags are written out here.
		/// </summary>
		public const string TagBirth = "BIRT";
		public const string TagDeath = "DEAT";
		public const string TagCharacterJobTitle = "OCCU";
		public const string TagCharacterNickname = "NICK";
		/// <summary>
		/// The LDS tags are taken from the constants of their fact classes, so each pair always
		/// holds the same string, fixed at compile time.
		/// </summary>
		public const string TagBaptism = LDSBaptismFact.BaptismTag;
		public const string TagConfirmation = LDSBaptismFact.ConfirmationTag;
		public const string TagEndowment = LDSEndowmentFact.EndowmentTag;
		public const string TagInitiatory = LDSEndowmentFact.InitiatoryTag;
		public const string TagChildSealingToParents = LDSChildSealingFact.ChildSealingTag;
		public const string TagSpouseSealingToSpouse = LDSSpouseSealingFact.SpouseSealingTag;
	}
}

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// GEDCOM structures whose tags the model compares fact tags with.
	/// </summary>
	public static class GedcomGrammar
	{
		public static readonly GedcomStructure BIRT = new GedcomStructure("BIRT");

		public static readonly GedcomStructure DEAT = new GedcomStructure("DEAT");

		public static readonly GedcomStructure DESC = new GedcomStructure("DESC");
	}

	/// <summary>
	/// One GEDCOM structure, known by its tag.
	/// </summary>
	public sealed class GedcomStructure
	{
		public GedcomStructure(string tag)
		{
			Tag = tag;
		}

		public string Tag { get; private set; }
	}
}

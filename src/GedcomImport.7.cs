namespace Telvozo.MyFamilyTree
{
  public partial class GedcomImport
  {
  }

}

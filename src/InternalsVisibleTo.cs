using System.Runtime.CompilerServices;

// The tests reach the program's internal classes (FileManager's helpers, OPCUtility,
// RecentFilesManager) as the program itself calls them.
[assembly: InternalsVisibleTo("MyFamilyTree.Tests")]

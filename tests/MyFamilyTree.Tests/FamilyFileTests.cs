/*
 * Tests that a family survives saving and packaging, and that the program's shared managers behave
 * as the rest of the program expects. The helpers build the pieces each test needs: a password as
 * a SecureString, a fresh temporary folder, and a family holding new file, family and author
 * properties. SaveAndWait blocks until the family raises FileSaved, so a test checks the written
 * file only after the save has signalled that it is done. Package tests then extract into new
 * folders and look for files, while the other tests inspect the family or the manager directly
 * after the call.
 */
using System;
using System.IO;
using System.Security;
using System.Threading;
using Xunit;

namespace Telvozo.MyFamilyTree.Tests
{
	public class FamilyFileTests
	{
		/// <summary>
		/// Appends each character in turn, so an empty text gives an empty SecureString.
		/// </summary>
		private static SecureString Secure(string text)
		{
			SecureString secure = new SecureString();
			foreach (char c in text)
			{
				secure.AppendChar(c);
			}
			return secure;
		}

		/// <summary>
		/// A GUID in "N" format (32 hex digits, no hyphens) gives each call a folder of its own, so
		/// tests never see each other's files; this helper does not delete them.
		/// </summary>
		private static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Internal so that GedcomTests can reuse it. At least one person must be passed, because
		/// the first becomes Current; calling it with none throws IndexOutOfRangeException.
		/// </summary>
		internal static DataCollection NewFamily(params Person[] people)
		{
			// As ResetDataCollection leaves a family.
			DataCollection family = new DataCollection();
			family.FileProperties = new FileProperties();
			family.FamilyProperties = new FamilyProperties();
			family.Author = new Author();
			foreach (Person person in people)
			{
				family.PeopleCollection.Add(person);
			}
			family.PeopleCollection.Current = people[0];
			return family;
		}

		private static void SaveAndWait(DataCollection family, Action save)
		{
			using (ManualResetEvent saved = new ManualResetEvent(false))
			{
				// The handler is attached before save() runs, so a FileSaved raised during that
				// call is still caught.
				family.FileSaved += (sender, e) => saved.Set();
				save();
				// WaitOne returns false after 30 seconds without the event, which fails the test
				// instead of leaving it hanging.
				Assert.True(saved.WaitOne(TimeSpan.FromSeconds(30)));
			}
		}

		// The package Save writes with a password opens with it, and another is refused.
		[Fact]
		public void PackageWithPasswordOpensWithItAndRefusesAnother()
		{
			string folder = NewFolder();
			File.WriteAllText(Path.Combine(folder, "family"), "data");
			Directory.CreateDirectory(Path.Combine(folder, "Photos"));
			// A file name with a space in a subfolder checks that such names come back unchanged
			// from the package.
			File.WriteAllText(Path.Combine(folder, "Photos", "a b.jpg"), "photo");
			// The package is written into a folder of its own, apart from the folder it packs.
			string file = Path.Combine(NewFolder(), "tree." + AllConstants.FamilyXFileExtension);

			OPCUtility.CreatePackage(file, folder, Secure("secret"));

			string wrong = NewFolder();
			// Any exception type counts as a refusal, and the next line requires that the refusal
			// leaves no files behind in the target folder.
			Assert.ThrowsAny<Exception>(() => OPCUtility.ExtractPackage(file, wrong, Secure("other")));
			Assert.Empty(Directory.GetFiles(wrong, "*", SearchOption.AllDirectories));

			string right = NewFolder();
			OPCUtility.ExtractPackage(file, right, Secure("secret"));
			Assert.Equal("data", File.ReadAllText(Path.Combine(right, "family")));
			Assert.Equal("photo", File.ReadAllText(Path.Combine(right, "Photos", "a b.jpg")));
		}

		// Save writes the data file that Merge reads from the package, and keeps a story with the
		// annotations the story viewer writes beside it.
		[Fact]
		public void SavedPackageHoldsTheDataFileMergeReads()
		{
			Person ann = new Person("Ann", "Smith");
			ann.Story = new Story { RelativePath = "ann.txt" };
			// The story's folder may not exist yet, so it is created before the text is written.
			Directory.CreateDirectory(Path.GetDirectoryName(ann.Story.AbsolutePath));
			File.WriteAllText(ann.Story.AbsolutePath, "Her story");
			// The annotations file is the story's path with an .xml extension; the test checks
			// that the save carries it along.
			File.WriteAllText(Path.ChangeExtension(ann.Story.AbsolutePath, ".xml"), "<notes />");
			DataCollection family = NewFamily(ann);
			string file = Path.Combine(NewFolder(), "tree." + AllConstants.ZipFileExtension);

			SaveAndWait(family, () => family.Save(file, false));

			string extracted = NewFolder();
			// The save was made without a password, so the package is extracted without one.
			OPCUtility.ExtractPackage(file, extracted);
			Assert.True(File.Exists(Path.Combine(extracted, DataCollection.OpcContentFileNameV3)));
			Assert.True(File.Exists(Path.Combine(extracted, Story.StoriesFolderName, "ann.txt")));
			Assert.True(File.Exists(Path.Combine(extracted, Story.StoriesFolderName, "ann.xml")));
		}

		// The plain data file an import leaves is not packed into the next save.
		[Fact]
		public void SaveAfterImportPacksNoImportDataFile()
		{
			DataCollection family = GedcomTests.ImportText("0 HEAD", "0 @I1@ INDI", "1 NAME Ann /Smith/", "0 TRLR");
			string file = Path.Combine(NewFolder(), "tree." + AllConstants.ZipFileExtension);

			SaveAndWait(family, () => family.Save(file, false));

			string extracted = NewFolder();
			OPCUtility.ExtractPackage(file, extracted);
			Assert.False(File.Exists(Path.Combine(extracted, "MyFamilyTree.xml")));
		}

		// Save As with a subset leaves the open family whole.
		[Fact]
		public void SaveAsCurrentPersonLeavesTheOpenFamilyWhole()
		{
			Person ann = new Person("Ann", "Smith");
			Person bob = new Person("Bob", "Smith");
			DataCollection family = NewFamily(ann, bob, new Person("Cid", "Jones"));
			family.PeopleCollection.AddChild(ann, bob, ParentChildModifier.Natural);
			// The count is taken before the subset save so the next lines can show that the save
			// did not change it.
			int annRelationships = ann.Relationships.Count;
			string file = Path.Combine(NewFolder(), "subset." + AllConstants.ZipFileExtension);

			SaveAndWait(family, () => family.SaveCurrent(file, false, null));

			Assert.True(File.Exists(file));
			Assert.Equal(3, family.PeopleCollection.Count);
			Assert.Equal(annRelationships, ann.Relationships.Count);
			Assert.Same(ann, family.PeopleCollection.Current);
		}

		// Protection is removed only with the password that set it.
		[Fact]
		public void ProtectionIsRemovedOnlyWithItsPassword()
		{
			DataCollection family = NewFamily(new Person("Ann", "Smith"));

			family.AddProtection("secret");
			Assert.True(family.IsProtected);

			// A wrong password must leave the protection in place.
			family.RemoveProtection("other");
			Assert.True(family.IsProtected);

			family.RemoveProtection("secret");
			Assert.False(family.IsProtected);
		}

		// The recent files list the family files Save writes.
		[Fact]
		public void RecentFilesListTheFileSaveWrites()
		{
			Assert.NotNull(FoldersManager.Instance.TemporaryDataFolderPath);
			string file = Path.Combine(NewFolder(), "tree." + AllConstants.ZipFileExtension);

			RecentFilesManager.Instance.AddToRecentFiles(file, false);

			// The file just added must be first in the list.
			Assert.Equal(file, RecentFilesManager.Instance.RecentFiles[0]);
		}

		// The dialogs close through ShowDiagramView; the views bind to CurrentView.
		[Fact]
		public void ShowDiagramViewTellsTheViewsOfTheChart()
		{
			string changed = null;
			// Only the name of the last property change is kept, so the assertion checks what
			// ShowDiagramView raised last.
			ApplicationViewManager.Instance.PropertyChanged += (sender, e) => changed = e.PropertyName;

			ApplicationViewManager.Instance.ShowDiagramView();

			Assert.Equal(ApplicationViewManager.ApplicationView.Chart, ApplicationViewManager.Instance.CurrentView);
			Assert.Equal("CurrentView", changed);
		}
	}
}

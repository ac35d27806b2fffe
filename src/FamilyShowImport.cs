/*
 * Converts a FamilyShowLib XML family into a DataCollection. For version 3 it reads Family.xml
 * from a folder the file was already extracted to. For version 2 it reads the given file directly,
 * after copying photos and stories from the old Documents folders into the temporary data folder.
 * A first pass creates one Person per imported member and records old-to-new ids. A second pass
 * rebuilds relationships once every new person can be looked up. The collection is then marked
 * loaded and clean, and its load events are raised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.FamilyShowLib;
using System.IO;

namespace Telvozo.MyFamilyTree
{
  class FamilyShowImport
  {
    internal static void LoadFamilyShowFile(string fileName, string tempFolder, int version, DataCollection family)
    {
      // Both folders are created under TemporaryDataFolderPath, which is the same root used to
      // build newPhotoLocation and newStoryLocation in the static constructor.
      if (!Directory.Exists(newPhotoLocation))
        FoldersManager.CreateNewFolder(FoldersManager.Instance.TemporaryDataFolderPath, "Photos\\");

      if (!Directory.Exists(newStoryLocation))
        FoldersManager.CreateNewFolder(FoldersManager.Instance.TemporaryDataFolderPath, "Stories\\");

      string path = string.Empty;

      // Any other version leaves path empty, so opening the FileStream below throws.
      switch (version)
      {
        case 3:
          path = tempFolder + "\\Family.xml";
          break;

        case 2:
          path = fileName;

          //CopyPhotos
          if (Directory.Exists(oldPhotoLocation))
          {
            string[] files = Directory.GetFiles(oldPhotoLocation);

            foreach (string c in files)
            {
              // A file whose name already exists in the target folder is not overwritten, so for
              // duplicate names the earlier copy is kept.
              if (File.Exists(c) && !File.Exists(Path.Combine(newPhotoLocation, Path.GetFileName(c))))
                File.Copy(c, Path.Combine(newPhotoLocation, Path.GetFileName(c)));
            }
          }

          //CopyStories
          if (Directory.Exists(oldStoryLocation))
          {
            string[] files = Directory.GetFiles(oldStoryLocation);

            foreach (string c in files)
            {
              if (File.Exists(c) && !File.Exists(Path.Combine(newStoryLocation, Path.GetFileName(c))))
                File.Copy(c, Path.Combine(newStoryLocation, Path.GetFileName(c)));
            }
          }
          break;
      }

      using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        XmlSerializer xs = new XmlSerializer(typeof(Microsoft.FamilyShowLib.People));
        Microsoft.FamilyShowLib.People fsPeople;

        // DTD processing is prohibited and there is no resolver, so the document cannot load DTDs
        // or external resources during deserialization.
        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

        using (XmlReader reader = XmlReader.Create(fs, readerSettings))
        {
          fsPeople = (Microsoft.FamilyShowLib.People) xs.Deserialize(reader);
        }

        // Maps each imported member Id to the new Person.Id. Add throws if the file repeats a
        // member Id, and the second pass relies on these entries to resolve relationships.
        var memberIDs = new Dictionary<string, string>();

        foreach (Microsoft.FamilyShowLib.Person mbr in fsPeople.PeopleCollection)
        {
          Person person = new Person();

          memberIDs.Add(mbr.Id, person.Id);

          person.Names.Names.Add(new Name(mbr.FirstName, mbr.LastName, true));
          person.PrimaryName.Nickname = mbr.NickName;
          person.PrimaryName.Suffix = mbr.Suffix;

          // The middle name is appended to the primary name's Names with a separating space.
          if (!string.IsNullOrEmpty(mbr.MiddleName))
            person.PrimaryName.Names += " " + mbr.MiddleName;

          // This is a plain numeric cast, so it depends on both Gender enums sharing the same
          // underlying values.
          person.Biology.Gender = (Gender)mbr.Gender;

          person.Birth.FactDate.StartDate = mbr.BirthDate;
          person.Birth.PlaceDetails.Description = mbr.BirthPlace;

          // Death date and place are copied only for members marked not living; living members
          // keep default death facts.
          if (!mbr.IsLiving)
          {
            person.Death.FactDate.StartDate = mbr.DeathDate;
            person.Death.PlaceDetails.Description = mbr.DeathPlace;
            person.IsLiving = false;
          }

          // A story is imported only if its file exists under the extracted temp folder or one of
          // the two story folders. Any other path is ignored.
          if (mbr.Story != null && File.Exists(mbr.Story.AbsolutePath) &&
              (IsInFolder(mbr.Story.AbsolutePath, tempFolder) ||
               IsInFolder(mbr.Story.AbsolutePath, oldStoryLocation) ||
               IsInFolder(mbr.Story.AbsolutePath, newStoryLocation)))
          {
            person.Story = new Story();
            // The target name combines the full name and the new id, e.g. "Ann Lee-<id>.txt",
            // passed through GetSafeFileName.
            string storyPath = Path.Combine(newStoryLocation, Story.GetSafeFileName(new StringBuilder(person.PrimaryName.FullName + "-" + person.Id + ".txt").ToString()));

            // The source is moved (copied, then deleted) unless it is already the target or the
            // target exists. In either case the source is left in place, and RelativePath still
            // names storyPath.
            if (mbr.Story.AbsolutePath != storyPath && !File.Exists(storyPath))
            {
              File.Copy(mbr.Story.AbsolutePath, storyPath, true);
              File.Delete(mbr.Story.AbsolutePath);
            }

            person.Story.RelativePath = Path.Combine(".\\", Path.GetFileName(storyPath));
          }

          foreach (Microsoft.FamilyShowLib.Photo photo in mbr.Photos)
          {
            if (File.Exists(photo.FullyQualifiedPath))
            {
              // A photo whose RelativePath the family already knows is not added again. Every
              // existing Photo with that path is linked to this person instead.
              if (family.AllPhotoNames.Contains(photo.RelativePath))
              {
                foreach (var p in family.PeopleCollection)
                {
                  foreach (var f in p.Photos)
                  {
                    if (f.RelativePath == photo.RelativePath)
                      f.Link(person);
                  }
                }
              }
              else
              {
                Photo p = new Photo();
                p.RelativePath = Path.Combine(".\\", Path.GetFileName(photo.FullyQualifiedPath));
                person.Photos.Add(p);
                // memberIDs[mbr.Id] is this person's new Id, so the tag ties the photo to the new
                // person.
                p.Tags.Add(memberIDs[mbr.Id]);
                p.SaveProperties();
              }
            }
          }

          // If photos were added but none is the primary image, the first photo becomes the
          // avatar.
          if (person.HasPhoto && !person.HasPrimaryImage)
            person.Photos[0].IsAvatar = true;

          family.PeopleCollection.Add(person);
          // The lookup is rebuilt after each add so that Find in the second pass can locate every
          // imported person.
          family.PeopleCollection.RebuildLookup();
        }

        // This second pass runs only after all people exist, so relationships to members appearing
        // later in the file still resolve.
        foreach (Microsoft.FamilyShowLib.Person mbr1 in fsPeople.PeopleCollection)
        {
          Person person, relative;

          foreach (Microsoft.FamilyShowLib.Relationship rel in mbr1.Relationships)
          {
            ParentRelationship parent;
            SpouseRelationship spouse;
            ChildRelationship child;
            SiblingRelationship sibling;

            person = family.PeopleCollection.Find(memberIDs[mbr1.Id]);
            // An unknown rel.PersonId throws KeyNotFoundException from the dictionary. The null
            // check below only covers ids that Find cannot locate.
            relative = family.PeopleCollection.Find(memberIDs[rel.PersonId]);

            if (person == null || relative == null) continue;

            Microsoft.FamilyShowLib.RelationshipType type = rel.RelationshipType;

            // Each relationship is added only to this person's side; the reverse link comes from
            // the relative's own entry. Types other than the four handled here are ignored.
            if (type == Microsoft.FamilyShowLib.RelationshipType.Sibling)
            {
              sibling = new SiblingRelationship();
              sibling.RelationshipType = Telvozo.MyFamilyTree.RelationshipType.Sibling;
              sibling.RelationTo = relative;

              person.Relationships.Add(sibling);
              continue;
            }

            if (type == Microsoft.FamilyShowLib.RelationshipType.Child)
            {
              child = new ChildRelationship();
              child.RelationTo = relative;
              child.RelationshipType = Telvozo.MyFamilyTree.RelationshipType.Child;
              // The cast succeeds because People's XmlInclude attributes make the serializer
              // produce the matching Relationship subclass.
              child.ParentChildModifier = (Telvozo.MyFamilyTree.ParentChildModifier)((Microsoft.FamilyShowLib.ChildRelationship)rel).ParentChildModifier;

              person.Relationships.Add(child);
              continue;
            }

            if (type == Microsoft.FamilyShowLib.RelationshipType.Parent)
            {
              parent = new ParentRelationship();
              parent.RelationTo = relative;
              parent.RelationshipType = Telvozo.MyFamilyTree.RelationshipType.Parent;
              parent.ParentChildModifier = (Telvozo.MyFamilyTree.ParentChildModifier)((Microsoft.FamilyShowLib.ParentRelationship)rel).ParentChildModifier;
              
              person.Relationships.Add(parent);
              continue;
            }

            if (type == Microsoft.FamilyShowLib.RelationshipType.Spouse)
            {
              spouse = new SpouseRelationship();
              spouse.RelationTo = relative;
              spouse.RelationshipType = Telvozo.MyFamilyTree.RelationshipType.Spouse;

              Microsoft.FamilyShowLib.SpouseRelationship rel1 = (Microsoft.FamilyShowLib.SpouseRelationship)rel;

              spouse.SpouseModifier = (Telvozo.MyFamilyTree.SpouseModifier)rel1.SpouseModifier;

              spouse.Marriage.FactDate.StartDate = rel1.MarriageDate;

              // A divorce date is copied only when the spouse modifier is not Current.
              if (spouse.SpouseModifier != Telvozo.MyFamilyTree.SpouseModifier.Current)
                spouse.Divorce.FactDate.StartDate = rel1.DivorceDate;

              person.Relationships.Add(spouse);
            }
          }
        }
      }

      family.FullyQualifiedFileName = fileName;

      family.FileProperties.CreationDate = DateTime.Now;
      family.FileProperties.Version = "Imported";

      // Requires at least one imported person, because the first person becomes current.
      family.PeopleCollection.Current = family.PeopleCollection[0];
      family.PeopleCollection.OnContentChanged();

      // Dirty flags are cleared after the content-changed call so that the freshly imported data
      // is not reported as unsaved.
      family.PeopleCollection.IsDirty = false;
      family.SourceCollection.IsDirty = false;
      family.RepositoryCollection.IsDirty = false;
      family.TaskCollection.IsDirty = false;

      family.FamilyProperties.OnContentChanged();
      family.FileProperties.OnContentChanged();
      family.Author.OnContentChanged();

      family.OnNewFamilyLoaded();

      family.Loaded = true;

      family.FileLoaded(null, null);
    }

    /// <summary>
    /// Reports whether path lies inside folder, comparing full paths case-insensitively. An empty
    /// or null folder always returns false.
    /// </summary>
    private static bool IsInFolder(string path, string folder)
    {
      if (string.IsNullOrEmpty(folder))
        return false;

      string fullPath = Path.GetFullPath(path);
      string root = Path.GetFullPath(folder);

      // The trailing separator stops prefix matches on sibling folders: root "C:\Stories\" does
      // not match "C:\Stories2\a.txt".
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        root += Path.DirectorySeparatorChar;

      return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    static readonly string oldPhotoLocation, oldStoryLocation, newPhotoLocation, newStoryLocation;

    /// <summary>
    /// The old locations are under the user's Documents "My Family" folder. The new ones are under
    /// the temporary data folder and are computed once per process.
    /// </summary>
    static FamilyShowImport()
    {
      oldPhotoLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Family\\Family Photos\\");
      oldStoryLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Family\\Stories\\");
      newPhotoLocation = Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "Photos\\");
      newStoryLocation = Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "Stories\\");
    }
  }
}

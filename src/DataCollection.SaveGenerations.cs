/*
 * Builds a trimmed copy of a family and saves it: the current person with their siblings and
 * spouses is kept, then the family is walked generation by generation up through parents and down
 * through children. Every link to a person left out is cut before that person is removed from the
 * copy. Each ancestor step keeps a parent with that parent's siblings, children, spouses and
 * previous spouses, and passes the parent's own parents on to the next step. Each descendant step
 * keeps a child with the child's spouses and passes the child's children on. Other helpers delete
 * story and packaged files in the temporary data folder when no kept name matches them, and mask
 * people whose privacy status is confidential.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	public partial class DataCollection: NotifyPropertyChangedBase, IDisposable
	{
        #region Handle the family file

        /// <summary>
        /// Keeps the current person, their siblings and spouses, plus the requested number of
        /// ancestor and descendant generations; everyone else is unlinked and removed from a copy of
        /// the family, which is saved. The open family stays whole.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveGenerations(string fullyQualifiedFileName, int ancestors, int descendants, bool privacy, SecureString password)
        {
            // A null password becomes an empty SecureString, so later code always has a password
            // object to work with.
            this._password = password ?? new SecureString();
            this.FullyQualifiedFileName = fullyQualifiedFileName;
            // All trimming below works on this copy, and every person and relationship touched
            // from here on belongs to it.
            DataCollection family = this.CopyForSave();

            Person primaryPerson = family.PeopleCollection.Current;
            var peopleToKeep = new PeopleCollection();
            var peopleToRemove = new PeopleCollection();

            peopleToKeep.Add(primaryPerson);
            peopleToKeep.AddRange(primaryPerson.Siblings);
            peopleToKeep.AddRange(primaryPerson.Spouses);

            var generation = new PeopleCollection();
            // The parents are only the starting point. With ancestors at 0 the loop never runs, so
            // the parents are not kept, only the person, siblings and spouses. With ancestors at
            // 2, parents and their families are kept first, then grandparents and theirs.
            generation.AddRange(primaryPerson.Parents);
            for (int i = 0; i < ancestors; i++)
                generation = GetOneAncestorGeneration(peopleToKeep, generation);

            // A fresh collection is built so the descendant walk does not carry over the last
            // ancestor generation. It works the same way: with descendants at 1, only the children
            // and their spouses are kept.
            generation = new PeopleCollection();
            generation.AddRange(primaryPerson.Children);
            for (int i = 0; i < descendants; i++)
                generation = GetOneDescendentGeneration(peopleToKeep, generation);

            // Anyone the two walks did not add to peopleToKeep is removed, including in-laws'
            // relatives reached only through people outside the kept range.
            peopleToRemove.AddRange(family.PeopleCollection.Where(p => !peopleToKeep.Contains(p)));

            // Break every link that still points at a removed person before anyone leaves the
            // collection, so no kept person refers to someone missing from the saved file. Each
            // inner Where is taken as a list first, since the loop removes from the same list.
            foreach (Person person in peopleToRemove)
                foreach (Relationship relationshipsTo in person.Relationships)
                    foreach (Relationship relationshipsFrom in relationshipsTo.RelationTo.Relationships.Where(p => p.RelationTo == person).ToList())
                        relationshipsTo.RelationTo.Relationships.Remove(relationshipsFrom);

            // Removal runs only after all links are broken, since the link pass still reads each
            // removed person's relationships. Their stories stay: the open family still uses them.
            foreach (Person person in peopleToRemove)
            {
                family.PeopleCollection.Remove(person);
            }

            // The trimmed copy, not this collection, is the family passed on to be saved, along
            // with the privacy flag.
            this.SaveFamily(privacy, family);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CleanUpStories()
        {
            // Holds each story location once per person group, taken only from people whose folder
            // path is set, not flagged as deleted and still present on disk.
            var storiesFileList = new List<string>();
            storiesFileList.AddRange(this.PeopleCollection.Where(p => p is Person)
                                         .Where(person => person.FolderPath != null && !person.FolderHasBeenDeleted && Directory.Exists(person.FolderPath))
                                         .Select(person => person.RelativeStoryLocation)
                                         .Distinct());
            storiesFileList.AddRange(this.PeopleCollection.Where(p => p is FictionPerson)
                                         .Where(person => person.FolderPath != null && !person.FolderHasBeenDeleted && Directory.Exists(person.FolderPath))
                                         .Select(person => person.RelativeStoryLocation)
                                         .Distinct());

            string storiesFolder = Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "Stories");
            // When no Stories folder exists there is nothing to delete, so the method returns
            // early.
            if (!Directory.Exists(storiesFolder))
                return;

            foreach (string story in Directory.GetFiles(storiesFolder))
            {
                // Compared against the full paths from Directory.GetFiles, so any story not in the
                // kept list is deleted; the annotations the story viewer keeps beside a kept story
                // (same name, .xml) stay with it.
                if (storiesFileList.Contains(story) || storiesFileList.Any(kept => Path.ChangeExtension(kept, ".xml") == story))
                    continue;
                FoldersManager.TryDeleteFile(story);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CleanUpFiles(string filesLocation, string packagedFileFolderName, List<string> allFileNames)
        {
            // These are filled in a separate pass and appended afterwards, because adding to
            // allFileNames while the loop enumerates it would throw.
            var compressedKeys = new List<string>(allFileNames.Count);
            var compressedFiles = new List<string>(allFileNames.Count);

            //Add associated Family Crest of maincharacter family
            if (this.FamilyProperties.HasFamilyCrest)
                allFileNames.Add(this.FamilyProperties.FamilyCrest.RelativePath);

            foreach (string fileName in allFileNames)
            {
                // The arithmetic runs first and string joining goes left to right, so "a.jpg"
                // becomes "a.jpg-44". Each kept file name therefore also keeps that name and
                // "a.jpg.dat".
                compressedKeys.Add(fileName + "-" + 4 * 1 + 4 * 1);
                compressedFiles.Add(fileName + ".dat");
            }

            allFileNames.AddRange(compressedKeys);
            allFileNames.AddRange(compressedFiles);

            if (Directory.Exists(filesLocation))
                foreach (string file in Directory.GetFiles(filesLocation))
                {
                    // Entries in allFileNames must have the form packagedFileFolderName combined
                    // with a bare file name, or the matching file on disk is deleted.
                    if (allFileNames.Contains(Path.Combine(packagedFileFolderName,
                                                     Path.GetFileName(file))))
                        continue;
                    FoldersManager.TryDeleteFile(file);
                }
        }
        #endregion Handle the family file

        #region Remove Private Information

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RemovePrivateInformation(PeopleCollection peopleCollection)
        {
            // Visibility is judged at the current time from living status and relationships. Only
            // people judged Confidential are masked, and all others are left untouched.
            foreach (var person in peopleCollection.Where(p => p.Privacy.GetVisibilityStatus(DateTime.Now,
                                                        p.IsLiving, p.Relationships) ==
                                                        VisibilityType.Confidential))
            {
                var name = new Name(MyFamilyTreeLocalization.Properties.Resources.Living, person.PrimaryName.Surname, false);
                name.IsPrimary = true;
                person.Names.Names.Clear();
                person.Names.Names.Add(name);
                person.Privacy.RemovePrivacy();
                person.Biology.BloodGroup = BloodGroup.Unknown;
                person.Biology.HairColor = HairColor.Unknown;
                person.Biology.LeftEyeColor = EyeColor.Unknown;
                person.Biology.RightEyeColor = EyeColor.Unknown;
                person.MultipleBirth = 0;
                person.Facts.Clear();
                // Cleared facts are replaced by the default set, so the person keeps the usual
                // empty fact slots rather than none.
                person.Facts.AddDefaultFacts();
                person.LDSFacts.Clear();
                if (person.HasSpouse)
                    foreach (SpouseRelationship spouseRelationship in person.SpouseRelationships)
                    {
                        // Marriage and divorce are reset to empty facts that keep their tags,
                        // wiping details while leaving the slots present.
                        spouseRelationship.Marriage = new IndividualFact { Tag = "MARR" };
                        spouseRelationship.Divorce = new IndividualFact { Tag = "DIV" };
                        spouseRelationship.Facts.Clear();
                        spouseRelationship.LDSFacts.Clear();
                        spouseRelationship.Note = string.Empty;
                    }
                // The story, photos, attachments and audio/video are dropped. Change notifications
                // are raised for the properties the person object does not raise itself.
                person.DeleteStory();
                person.OnPropertyChanged("Privacy");
                person.Photos.Clear();
                person.OnPropertyChanged("Photos");
                person.OnPropertyChanged("TotalNumberOfMedia");
                person.Attachments.Clear();
                person.OnPropertyChanged("Attachments");
                person.AudioVideo.Clear();
                person.OnPropertyChanged("AudioVideo");
            }

            // This runs after all masking, so every relationship's cached name, including names
            // held by people who were not masked, shows the placeholder name of a masked relative.
            foreach (Relationship relationship in peopleCollection.SelectMany(p => p.Relationships))
                relationship.PersonFullName = relationship.RelationTo.PrimaryName.FullName;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static PeopleCollection GetOneAncestorGeneration(PeopleCollection peopleToExport, PeopleCollection parents)
        {
            var ancestors = new PeopleCollection();
			foreach (var parent in parents)
			{
                // Adds the parent and the parent's family to peopleToExport unless already
                // present, so the shared keep-list grows with no duplicates across steps.
                foreach (var person in AncestorGenerations(parent).Where(p => !peopleToExport.Contains(p)))
                    peopleToExport.Add(person);
                // Collects the next generation up. A grandparent shared by two parents is added
                // twice here, but the Contains filter above stops it being kept twice.
                ancestors.AddRange(parent.Parents);
			}
            return ancestors;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static PeopleCollection GetOneDescendentGeneration(PeopleCollection peopleToExport, PeopleCollection children)
        {
            var descendants = new PeopleCollection();
			foreach (var child in children)
			{
                foreach (var person in DescendentGenerations(child).Where(p => !peopleToExport.Contains(p)))
                    peopleToExport.Add(person);
                // Grandchildren found here are walked by the next call, together with their
                // spouses.
                descendants.AddRange(child.Children);
			}
            return descendants;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static PeopleCollection DescendentGenerations(Person child)
        {
            var peopleCollection = new PeopleCollection();
            if (!peopleCollection.Contains(child))
                peopleCollection.Add(child);
            // Spouses are added after the child, skipping anyone already in the collection.
            peopleCollection.AddRange(GetSpouses(child).Where(person => !peopleCollection.Contains(person)));
            return peopleCollection;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static PeopleCollection AncestorGenerations(Person parent)
        {
            var peopleCollection = new PeopleCollection();
            if (!peopleCollection.Contains(parent))
                peopleCollection.Add(parent);
            // The result is the parent first, then siblings, children, spouses and previous
            // spouses, each appearing once.
            peopleCollection.AddRange(GetSiblingsSpousesChildren(parent).Where(person => !peopleCollection.Contains(person)));
			return peopleCollection;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static PeopleCollection GetSiblingsSpousesChildren(Person parent)
        {
            var personCollection = new PeopleCollection();
            // Each group is filtered against what is already collected, so a person who is both a
            // child and a sibling's relation is listed only once, in the first group found.
            personCollection.AddRange(parent.Siblings.Where(person => !personCollection.Contains(person)));
            personCollection.AddRange(parent.Children.Where(person => !personCollection.Contains(person)));
            personCollection.AddRange(parent.Spouses.Where(person => !personCollection.Contains(person)));
            personCollection.AddRange(parent.PreviousSpouses.Where(person => !personCollection.Contains(person)));
            return personCollection;
        }

        #endregion Private Methods
    }
}

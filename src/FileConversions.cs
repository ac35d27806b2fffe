using System;
using System.Linq;
using System.IO;

namespace Telvozo
{
	namespace MyFamilyTree
	{
		/// <summary>
		/// Each step checks the version it came from, so every step can be called on any file and
		/// only older files change.
		/// </summary>
		public class FileConversions
		{
			/// <summary>
			/// This method updates older MyFamilyTree xml formats to the current format.
			/// Since MyFamilyTree is a beta product, it makes little effort to make this a general purpose class.
			/// Also, since this is an older format, it will will not be maintained, but left available for you to update existing formats.
			/// </summary>
			public static void UpdateToVersion5(DataCollection family, double currentVersion)
			{
				// Runs only for files saved before 1.5. The cached family.kml is deleted, and
				// every source date is marked as a range.
				if (currentVersion < 1.5)
				{
					FoldersManager.TryDeleteFile(Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, "family.kml"));
					foreach (Source source in family.SourceCollection)
						source.Date.IsDateRange = true;
				}
			}
			/// <summary>
			/// This method updates older MyFamilyTree xml formats to the current format.
			/// Since MyFamilyTree is a beta product, it makes little effort to make this a general purpose class.
			/// Also, since this is an older format, it will will not be maintained, but left available for you to update existing formats.
			/// </summary>
			public static void UpdateToVersion4(DataCollection family, double currentVersion)
			{
				// Runs only for files saved before 1.4. Each old single address and citation is
				// appended to the matching list without checking whether it is empty.
				if (currentVersion < 1.4)
				{
					family.Author.Addresses.Addresses.Add(family.Author.DepreciatedFullAddress);
					foreach (Repository repository in family.RepositoryCollection)
						repository.Addresses.Addresses.Add(repository.DepreciatedFullAddress);
					foreach (Person person in family.PeopleCollection)
					{
						foreach (Fact fact in person.Facts)
						{
							fact.Citations.Citations.Add(fact.DepreciatedCitation);
							fact.Addresses.Addresses.Add(fact.DepreciatedFullAddress);
						}
						foreach (Fact fact in person.LDSFacts)
						{
							fact.Citations.Citations.Add(fact.DepreciatedCitation);
							fact.Addresses.Addresses.Add(fact.DepreciatedFullAddress);
						}
						// The primary name's old citation is attached to DepreciatedName, which is
						// then added to the name list as the primary name.
						person.DepreciatedName.Citations.Citations.Add(person.PrimaryName.DepreciatedCitation);
						person.DepreciatedAlternativeName.Citations.Citations.Add(person.DepreciatedAlternativeName.DepreciatedCitation);
						foreach (SpouseRelationship relationship in person.SpouseRelationships)
						{
							relationship.Marriage.Citations.Citations.Add(relationship.Marriage.DepreciatedCitation);
							relationship.Marriage.Addresses.Addresses.Add(relationship.Marriage.DepreciatedFullAddress);
							relationship.Divorce.Citations.Citations.Add(relationship.Divorce.DepreciatedCitation);
							relationship.Divorce.Addresses.Addresses.Add(relationship.Divorce.DepreciatedFullAddress);
                        }
						person.DepreciatedName.IsPrimary = true;
						person.Names.Names.Add(person.DepreciatedName);
						person.Names.Names.Add(person.DepreciatedAlternativeName);
						// Raised after both names are added so bound views refresh the name list
						// once.
						person.OnPropertyChanged("Names");
						foreach (Photo photo in person.Photos)
						{
							// Properties are loaded before Tags is read so the check and the save
							// use the stored tags.
							photo.LoadProperties();
							// The tag check keeps a person's id from being added twice, and
							// properties are saved and announced only when a tag was actually
							// added.
							if (!photo.Tags.Contains(person.Id))
							{
								photo.Tags.Add(person.Id);
								photo.SaveProperties();
								photo.OnPropertyChanged("ExtraProperties");
							}
						}
						foreach (AudioVideo item in person.AudioVideo)
						{
							item.LoadProperties();
							if (!item.Tags.Contains(person.Id))
							{
								item.Tags.Add(person.Id);
								item.SaveProperties();
								item.OnPropertyChanged("ExtraProperties");
							}
						}
						foreach (Attachment attachment in person.Attachments)
						{
							attachment.LoadProperties();
							if (!attachment.Tags.Contains(person.Id))
							{
								attachment.Tags.Add(person.Id);
								attachment.SaveProperties();
								attachment.OnPropertyChanged("ExtraProperties");
							}
						}
					}
				}
			}
			/// <summary>
			/// This method updates older MyFamilyTree xml formats to the current format.
			/// Since MyFamilyTree is a beta product, it makes little effort to make this a general purpose class.
			/// Also, since this is an older format, it will will not be maintained, but left available for you to update existing formats.
			/// </summary>
			public static void UpdateToVersion2(DataCollection family, double currentVersion)
			{
				// Runs only for files saved before 1.2. Each single address string moves into
				// Line1 of a FullAddress and is then emptied, so running this step again finds
				// nothing to copy.
				if (currentVersion < 1.2)
				{
					// Repositories keep their existing FullAddress and only Line1 is overwritten,
					// unlike facts, events and the author, which get a new Address.
					foreach (Repository repository in family.RepositoryCollection.Where(repository => !string.IsNullOrEmpty(repository.Address)))
					{
						repository.FullAddress.Line1 = repository.Address;
						repository.Address = string.Empty;
					}
					foreach (Person person in family.PeopleCollection)
					{
						foreach (Fact fact in person.Facts.Where(fact => !string.IsNullOrEmpty(fact.Address)))
						{
							// A fresh Address replaces whatever FullAddress the fact held, so only
							// Line1 carries data after the move.
							fact.FullAddress = new Address();
							fact.FullAddress.Line1 = fact.Address;
							fact.Address = string.Empty;
						}
						foreach (SpouseRelationship relationship in person.SpouseRelationships)
						{
							if (!string.IsNullOrEmpty(relationship.Marriage.Address))
							{
								relationship.Marriage.FullAddress = new Address();
								relationship.Marriage.FullAddress.Line1 = relationship.Marriage.Address;
								relationship.Marriage.Address = string.Empty;
							}
							if (!string.IsNullOrEmpty(relationship.Divorce.Address))
							{
								relationship.Divorce.FullAddress = new Address();
								relationship.Divorce.FullAddress.Line1 = relationship.Divorce.Address;
								relationship.Divorce.Address = string.Empty;
							}
						}
					}
					if (!string.IsNullOrEmpty(family.Author.Address))
					{
						family.Author.FullAddress = new Address();
						family.Author.FullAddress.Line1 = family.Author.Address;
						family.Author.Address = string.Empty;
					}
					// Clears a source's repository id when no repository in the collection has
					// that id, so no source keeps a link to a missing repository.
					foreach (Source source in family.SourceCollection.Where(source => family.RepositoryCollection.Find(source.Repository) == null))
						source.Repository = string.Empty;
				}
			}
		}
	}
}

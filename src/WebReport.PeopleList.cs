/*
 * Builds the people-list section of the web report as an XElement. It returns null when there are
 * no people; otherwise it adds a header row, then one row per person in a sort order taken from
 * the settings. Three eight-slot arrays line up by index: usecols holds the per-column visibility
 * settings, header holds the localized captions, and each row's data holds the cell values.
 * Private people, and living people while the hide-living setting is on, get a row showing only
 * their name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        private static XElement ExportPeopleList()
        {
            // When the people collection is empty the method returns null rather than an element
            // with just a header row, so callers must handle null.
            if (Data.Instance.People.Count() == 0)
                return null;

            // Slot 1 is fixed to true, so the name column is always requested whatever the
            // settings say. A new column needs an entry at the same index here, in header, and in
            // both data arrays below.
            bool[] usecols = new[] {
                Settings.Default.Reports_PeopleListShowPictures,
                true,
                Settings.Default.Reports_PeopleListShowBirthDate,
                Settings.Default.Reports_PeopleListShowBirthPlace,
                Settings.Default.Reports_PeopleListShowDeathDate,
                Settings.Default.Reports_PeopleListShowDeathPlace,
                Settings.Default.Reports_PeopleListShowFirstMarriageDate,
                Settings.Default.Reports_PeopleListShowFirstMarriagePlace
            };

            string[] header = new[] {
                MyFamilyTreeLocalization.Properties.Resources.Reports_Image,
                MyFamilyTreeLocalization.Properties.Resources.Reports_Name,
                MyFamilyTreeLocalization.Properties.Resources.Reports_BirthDate,
                MyFamilyTreeLocalization.Properties.Resources.Reports_BirthPlace,
                MyFamilyTreeLocalization.Properties.Resources.Reports_DeathDate,
                MyFamilyTreeLocalization.Properties.Resources.Reports_DeathPlace,
                MyFamilyTreeLocalization.Properties.Resources.Reports_FirstMarriageDate,
                MyFamilyTreeLocalization.Properties.Resources.Reports_FirstMarriagePlace
            };

            // Build XML
            XElement doc = GetElement(Properties.Resources.Repor, "", false);
            XElement headerRow = GetHeaderRow(header, usecols);
            doc.Add(headerRow);

            // Each case maps the configured sort column to a key function. The delegate is created
            // into its field only while that field is null and is reused afterwards. Any value not
            // listed falls to DefaultSortKey.
            Func<Person, object> keySelector = null;
            PeopleListColumnSort peopleListColumnSort = Settings.Default.Reports_PeopleListSortOrder;
            switch (peopleListColumnSort) {
            case PeopleListColumnSort.FirstName:
                if (fdh == null)
                    fdh = new Func<Person, object>(FirstNameSortKey);
                keySelector = fdh;
                break;
            case PeopleListColumnSort.LastName:
                if (fdi == null)
                    fdi = new Func<Person, object>(LastNameSortKey);
                keySelector = fdi;
                break;
            case PeopleListColumnSort.BirthDate:
                if (fdj == null)
                    fdj = new Func<Person, object>(BirthDateSortKey);
                keySelector = fdj;
                break;
            case PeopleListColumnSort.DeathDate:
                if (fdk == null)
                    fdk = new Func<Person, object>(DeathDateSortKey);
                keySelector = fdk;
                break;
            case PeopleListColumnSort.BirthPlace:
                if (fdl == null)
                    fdl = new Func<Person, object>(BirthPlaceSortKey);
                keySelector = fdl;
                break;
            case PeopleListColumnSort.DeathPlace:
                if (fdm == null)
                    fdm = new Func<Person, object>(DeathPlaceSortKey);
                keySelector = fdm;
                break;
            default:
                if (fdn == null)
                    fdn = new Func<Person, object>(DefaultSortKey);
                keySelector = fdn;
                break;
            }

            // LINQ ordering is deferred and stable. It runs when the foreach enumerates it, and
            // people with equal keys keep their order from Data.Instance.People in both
            // directions.
            IOrderedEnumerable<Person> orderedPeople;
            if (Settings.Default.Reports_PeopleListSortDescending)
                orderedPeople = ((IEnumerable<Person>)Data.Instance.People).OrderByDescending(keySelector);
            else
                orderedPeople = ((IEnumerable<Person>)Data.Instance.People).OrderBy(keySelector);

            foreach (Person current in orderedPeople)
            {
                // Privacy masks a person regardless of the living setting. For example, a living,
                // non-private person appears in full when Reports_HideLivingPeople is false.
                if ((current.IsLiving && Settings.Default.Reports_HideLivingPeople) || current.IsPrivate)
                {
                    // The picture and every date and place cell are blanked, and the name is given
                    // as plain FirstLast text instead of the name element used for visible people.
                    string[] data = new string[8];
                    data[0] = string.Empty;
                    data[1] = current.PrimaryName.FirstLast;
                    data[2] = string.Empty;
                    data[3] = string.Empty;
                    data[4] = string.Empty;
                    data[5] = string.Empty;
                    data[6] = string.Empty;
                    data[7] = string.Empty;
                    doc.Add(GetRow(data, usecols, null, false));
                }
                else
                {
                    Fact firstMarriage = GetFirstMarriage(current);
                    object[] data = new object[8];
                    data[0] = GetPrimaryImageElement(current);
                    data[1] = GetPersonNameElement(current);
                    // Null date summaries and place descriptions become empty strings, so every
                    // text cell gets a value. Slots 0 and 1 hold elements rather than text.
                    data[2] = current.Birth.FactDate.TextSummary ?? string.Empty;
                    data[3] = current.Birth.PlaceDetails.Description ?? string.Empty;
                    data[4] = current.Death.FactDate.TextSummary ?? string.Empty;
                    data[5] = current.Death.PlaceDetails.Description ?? string.Empty;
                    data[6] = firstMarriage.FactDate.TextSummary ?? string.Empty;
                    data[7] = firstMarriage.PlaceDetails.Description ?? string.Empty;
                    doc.Add(GetRow(data, usecols, null, false));
                }
            }

            return doc;
        }
    }
}

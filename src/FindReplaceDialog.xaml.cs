/*
 * Builds a find-and-replace panel over the family tree data in Data.Instance: a search walks
 * people (their names, facts, LDS facts and spouse marriage/divorce facts), sources and
 * repositories, and adds one ListBoxItem for each text field that matches. Each result carries a
 * composite '|'-separated id in Uid (owner id, then nested item ids) and a field key in Name, such
 * as "FactAddressCity" or "SourceTitle". Replace and Replace All decode these two values in
 * ProcessItem, find the same field again and rewrite it through Replace, then run Find again so
 * the list shows the updated data. Matching and replacing share the findText stored by the last
 * Find and the two check boxes, so both use the same rules.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    public partial class FindReplaceDialog : UserControl
    {
        /// <summary>
        /// Search term read from FindBox at the start of each Find; Match and Replace both use this
        /// stored value rather than the box's current text.
        /// </summary>
        private string findText;
        /// <summary>
        /// Replacement text, read from ReplaceBox only when a replace button is clicked.
        /// </summary>
        private string replaceText;

        #region Input Properties

        /// <summary>
        /// IsChecked is a nullable bool, so comparing with true treats an unchecked or
        /// indeterminate box as false.
        /// </summary>
        private bool MatchCase
        {
            get { return MatchCaseCheckBox.IsChecked == true; }
        }

        /// <summary>
        /// Selects the regex path with \b word boundaries in both Match and Replace.
        /// </summary>
        private bool MatchWholeWords
        {
            get { return MatchWholeWordsCheckBox.IsChecked == true; }
        }

        #endregion

        #region Constructor and InitializeComponent Handlers

        /// <summary>
        /// Both fields start empty, so a Replace before any search returns its input unchanged.
        /// </summary>
        public FindReplaceDialog()
        {
            findText = String.Empty;
            replaceText = String.Empty;
            InitializeComponent();
        }

        /// <summary>
        /// The search itself runs here, on the button, not on typing.
        /// </summary>
        private void FindMatchesButtonClick(object sender, RoutedEventArgs e)
        {
            Find();
        }

        #endregion

        #region ButtonClick Handlers

        /// <summary>
        /// Rewrites only the selected results; each item is decoded by ProcessItem.
        /// </summary>
        private void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            replaceText = (string)ReplaceBox.Text;
            // replace old values with new values (highlighted entries in ResultsList)
            if (ResultsList.SelectedItems.Count > 0)
                foreach (var selectedItem in ResultsList.SelectedItems)
                    ProcessItem(selectedItem);
            // Rebuilding the list afterwards drops entries that no longer match and shows the new
            // text of those that still do. The replacement used the findText from the previous
            // Find, and this call then reads FindBox again.
            Find();
        }

        /// <summary>
        /// Same flow as ReplaceButton_Click, but over every item in ResultsList, selected or not.
        /// </summary>
        private void ReplaceAllButton_Click(object sender, RoutedEventArgs e)
        {
            replaceText = (string)ReplaceBox.Text;
            // replace old values with new values (all entries in ResultsList)
            foreach (var itm in ResultsList.Items)
                ProcessItem(itm);
            Find();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Clears the panel before leaving it, so a later visit starts with empty boxes and no
        /// results.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Reset();
            ApplicationViewManager.Instance.ShowDiagramView();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Empties the results and both text boxes; the stored terms are cleared at the same time
        /// as the boxes.
        /// </summary>
        private void Reset()
        {
            ResultsList.Items.Clear();
            // The chained assignment writes the empty string to the box and to the field in one
            // step.
            findText = (FindBox.Text = String.Empty);
            replaceText = (ReplaceBox.Text = String.Empty);
        }

        /// <summary>
        /// Find matches of findText and fill results listbox
        /// </summary>
        private void Find()
        {
            // Results always start empty, so a repeated search never shows duplicates.
            ResultsList.Items.Clear();
            findText = (string)FindBox.Text;
            // An empty term would match every non-empty field through IndexOf, so it returns with
            // an empty list instead.
            if (String.IsNullOrEmpty(findText))
            {
                ResultsList.Items.Refresh();
                return;
            }

            string id;

            #region check Persons, Names, Facts, SpouseRelationships
            string personId;

            // People are searched first, then sources, then repositories, and results are listed
            // in that order.
            foreach (Person person in Data.Instance.People)
            {
                personId = person.Id;
                // check names
                foreach (Name name in person.Names.Names)
                    FindNameMatch(personId, name, "PersonName");
                // check facts
                foreach (Fact fact in person.Facts)
                    FindFactMatch(personId, fact, string.Empty);
                // The "Lds" prefix gives keys such as "LdsFactNote", which ProcessItem tells apart
                // from plain "Fact..." keys.
                foreach (Fact fact in person.LDSFacts)
                    FindFactMatch(personId, fact, "Lds");
                // check spouse relationships
                foreach (SpouseRelationship spouseRelationship in person.SpouseRelationships)
                {
                    // Marriage and divorce share the "Spouse" prefix; ProcessItem tells them apart
                    // later by comparing the fact id in the Uid.
                    FindFactMatch(personId, spouseRelationship.Marriage, "Spouse");
                    FindFactMatch(personId, spouseRelationship.Divorce, "Spouse");
                }
            }
            #endregion

            #region check Sources
            // Source ids stand alone with no '|' part, and every key starts with "Source", which
            // ProcessItem removes before its switch.
            foreach (Source source in Data.Instance.Sources)
            {
                id = source.Id;
                FindMatches(id, source.Author, "SourceAuthor", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Author));
                FindMatches(id, source.CallNumber, "SourceCallNumber", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_CallNumber));
                FindMatches(id, source.DataNote, "SourceDataNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_DataNote));
                FindMatches(id, source.Note, "SourceNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Note));
                FindMatches(id, source.Place, "SourcePlace", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Place));
                FindMatches(id, source.Publisher, "SourcePublisher", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Publisher));
                FindMatches(id, source.RepositoryNote, "SourceRepositoryNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_RepositoryNote));
                FindMatches(id, source.ResponsibleAgency, "SourceResponsibleAgency", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.PersonDetails_ResponsibleAgency));
                FindMatches(id, source.Text, "SourceText", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Text));
                FindMatches(id, source.Title, "SourceTitle", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Source, Res.Sources_Title));
            }
            #endregion

            #region check Repositories & Addresses
            // Repository notes and titles get keys "RepositoryNote" and "RepositoryTitle";
            // ProcessItem removes "Repository" to get "Note" or "Title".
            foreach (Repository repository in Data.Instance.Repositories)
            {
                id = repository.Id;
                FindMatches(id, repository.Note, "RepositoryNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Repository, Res.Sources_Note));
                FindMatches(id, repository.Title, "RepositoryTitle", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonEvents_Repository, Res.Sources_Title));
                // Address ids here are two-part, repositoryId|addressId, so ProcessItem reads the
                // address id from position 1.
                FindAddressMatch(repository.Addresses, id, "Repository");
            }
            #endregion

            // Refresh makes the ListBox show the items added during the scan.
            ResultsList.Items.Refresh();
        }

        /// <summary>
        /// Searches one fact of a person; the modifier ("", "Lds" or "Spouse") goes in front of
        /// every key so ProcessItem can pick the right fact collection.
        /// </summary>
        private void FindFactMatch(string personId, Fact fact, string modifier)
        {
            // The Uid starts as personId|factId; addresses and citations add a third part.
            string baseId = personId + "|" + fact.Id;
            // The display label joins the fact's localized tag with the lower-cased field label.
            FindMatches(baseId, fact.Details, modifier + "FactDetails", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", fact.LocalizedTag, Res.PersonEvents_Details.ToLower(CultureInfo.CurrentCulture)));
            FindMatches(baseId, fact.PlaceDetails.Description, modifier + "FactPlace", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", fact.LocalizedTag, Res.PersonEvents_Place.ToLower(CultureInfo.CurrentCulture)));
            FindMatches(baseId, fact.Cause, modifier + "FactCause", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", fact.LocalizedTag, Res.PersonEvents_Cause.ToLower(CultureInfo.CurrentCulture)));
            FindMatches(baseId, fact.ResponsibleAgency, modifier + "FactResponsibleAgency", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", fact.LocalizedTag, Res.PersonEvents_ResponsibleAgency.ToLower(CultureInfo.CurrentCulture)));
            FindMatches(baseId, fact.Note, modifier + "FactNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", fact.LocalizedTag, Res.PersonEvents_Note.ToLower(CultureInfo.CurrentCulture)));
            // Nested keys look like "FactAddressCity" or "SpouseFactCitationPage", with ids
            // personId|factId|childId.
            FindAddressMatch(fact.Addresses, baseId, modifier + "Fact");
            FindCitationMatches(fact.Citations, baseId, modifier + "Fact");
        }

        /// <summary>
        /// find matches in Address entities
        /// </summary>
        /// <param name="addresses">Container for Address enties for either Repository or Fact.</param>
        /// <param name="baseId">Id of either Repository or Fact.</param>
        private void FindAddressMatch(AddressCollection addresses, string baseId, string modifier)
        {
            // Used for both repository and fact addresses; baseId decides whether the address id
            // ends up at Uid position 1 or 2.
            foreach (Address addr in addresses.Addresses)
            {
                // Null entries and addresses whose TextSummary is empty are skipped entirely, so
                // none of their fields are searched.
                if (addr == null)
                    continue;
                if (String.IsNullOrEmpty(addr.TextSummary))
                    continue;
                // Appending the address id lets ProcessAddress find the same address later by
                // comparing ids.
                string id = baseId + "|" + addr.Id;
                // The first format slot is empty, so the label starts with ": " followed by the
                // field name.
                FindMatches(id, addr.Line1, modifier + "AddressLine1", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressLine1.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Line2, modifier + "AddressLine2", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressLine2.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Line3, modifier + "AddressLine3", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressLine3.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.City, modifier + "AddressCity", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressCity.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.State, modifier + "AddressState", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressState.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Country, modifier + "AddressCountry", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressCountry.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.PostalCode, modifier + "AddressPostalCode", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressPostalCode.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Phone, modifier + "AddressPhone", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressPhone.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Fax, modifier + "AddressFax", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressFax.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.WWW, modifier + "AddressWWW", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressWebsite.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, addr.Email, modifier + "AddressEmail", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", string.Empty, Res.PersonEvents_AddressEmail.ToLower(CultureInfo.CurrentCulture)));
            }
        }

        /// <summary>
        /// find matches in Citation entities
        /// </summary>
        /// <param name="citations">Container for Citation enties for Fact.</param>
        /// <param name="baseId">Id of Fact.</param>
        private void FindCitationMatches(CitationCollection citations, string baseId, string modifier)
        {
            // Handles fact citations and name citations; citations with an empty TextSummary are
            // skipped, as addresses are.
            foreach (Citation citation in citations.Citations)
            {
                if (citation == null)
                    continue;
                if (String.IsNullOrEmpty(citation.TextSummary))
                    continue;

                // The citation id becomes the last Uid part, which ProcessItem passes to
                // ProcessCitations as enumItems[2].
                string id = baseId + "|" + citation.Id;
                FindMatches(id, citation.Note, modifier + "CitationNote", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonDetails_Citation, Res.PersonDetails_Note.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, citation.Page, modifier + "CitationPage", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonDetails_Citation, Res.PersonDetails_Page.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, citation.Role, modifier + "CitationRole", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonDetails_Citation, Res.PersonDetails_Role.ToLower(CultureInfo.CurrentCulture)));
                FindMatches(id, citation.Text, modifier + "CitationText", String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Res.PersonDetails_Citation, Res.PersonDetails_Text.ToLower(CultureInfo.CurrentCulture)));
            }
        }

        /// <summary>
        /// Searches each part of one person name; the "PersonName" modifier gives keys such as
        /// "PersonNameSurname".
        /// </summary>
        private void FindNameMatch(string personId, Name name, string modifier)
        {
            string id = personId + "|" + name.Id;
            FindMatches(id, name.Names, modifier + "Names", Res.PersonDetails_Names);
            FindMatches(id, name.Surname, modifier + "Surname", Res.PersonDetails_Surname);
            FindMatches(id, name.Nickname, modifier + "Nickname", Res.PersonDetails_Nickname);
            FindMatches(id, name.Prefix, modifier + "Prefix", Res.PersonDetails_Prefix);
            FindMatches(id, name.Suffix, modifier + "Suffix", Res.PersonDetails_Suffix);
            FindMatches(id, name.SurnamePrefix, modifier + "SurnamePrefix", Res.PersonDetails_SurnamePrefix);
            FindMatches(id, name.GivenName, modifier + "GivenName", Res.PersonDetails_GivenName);
            FindMatches(id, name.Note, modifier + "Note", Res.PersonDetails_Note);
            // Passing only the modifier gives citation keys like "PersonNameCitationNote"; once
            // ProcessItem removes "PersonName", the "Citation..." remainder selects
            // ProcessCitations.
            FindCitationMatches(name.Citations, id, modifier);
        }

        /// <summary>
        /// if matches are found, append ListBoxItems to ResultsList
        /// </summary>
        private void FindMatches(string id, string searchString, string matchDescription, string matchDisplayValue)
        {
            // Adds at most one result per field, no matter how many times the term occurs in it.
            if (Match(searchString))
            {
                var keys = id.Split('|');
                // Only the first id part is looked up as a person; if no person is found, the name
                // in the display text is empty.
                Person person = Data.Instance.People.Find(keys[0]);

                var lbi = new ListBoxItem();
                lbi.Uid = id;
                var tb = new TextBlock();
                // For example, a note "born in Ohio" on a person whose FirstLast is "Ann Lee"
                // shows as "born in Ohio => Ann Lee (label)".
                tb.Text = String.Format(CultureInfo.CurrentCulture, "{0} => {1} ({2})", searchString, person != null ? person.PrimaryName.FirstLast : String.Empty, matchDisplayValue);
                // The field key goes in Name, which WPF limits to identifier-like text; every key
                // built here is letters only.
                lbi.Name = matchDescription;
                lbi.Content = tb;
                ResultsList.Items.Add(lbi);
            }
        }

        /// <summary>
        /// Maps one result item back to its data field and applies Replace to it. The Uid's first
        /// part is looked up as a repository, then as a source, then as a person, and the first one
        /// found decides the branch.
        /// </summary>
        private void ProcessItem(object item)
        {
            ListBoxItem lbi = item as ListBoxItem;
            if (lbi == null)
                return;

            // Parts are owner id, then the nested ids in the order FindMatches built them (fact or
            // name id, then address or citation id).
            string[] enumItems = lbi.Uid.Split('|');
            Person person = Data.Instance.People.Find(enumItems[0]);
            Source source = Data.Instance.Sources.Find(enumItems[0]);
            Repository repository = Data.Instance.Repositories.Find(enumItems[0]);

            // A repository branch always returns, so a source or person with the same id is never
            // reached.
            if (repository != null)
            {
                // For example, "RepositoryAddressCity" becomes "AddressCity", which falls through
                // the Note/Title switch to ProcessAddress.
                string repoModifier = lbi.Name.Replace("Repository", string.Empty);
                switch (repoModifier)
                {
                    case "Note":
                        repository.Note = Replace(repository.Note);
                        return;
                    case "Title":
                        repository.Title = Replace(repository.Title);
                        return;
                }
                // handle possible repository address change
                if (repoModifier.StartsWith("Address", StringComparison.OrdinalIgnoreCase))
                    ProcessAddress(repository.Addresses, enumItems[1], repoModifier);
                // Keys that match neither case nor the Address prefix end here with no change.
                return;
            }

            if (source != null)
            {
                // Removing "Source" turns "SourceRepositoryNote" into "RepositoryNote", a separate
                // case from "Note".
                switch (lbi.Name.Replace("Source", string.Empty))
                {
                    case "Author":
                        source.Author = Replace(source.Author);
                        break;
                    case "CallNumber":
                        source.CallNumber = Replace(source.CallNumber);
                        break;
                    case "DataNote":
                        source.DataNote = Replace(source.DataNote);
                        break;
                    case "Note":
                        source.Note = Replace(source.Note);
                        break;
                    case "Place":
                        source.Place = Replace(source.Place);
                        break;
                    case "Publisher":
                        source.Publisher = Replace(source.Publisher);
                        break;
                    case "RepositoryNote":
                        source.RepositoryNote = Replace(source.RepositoryNote);
                        break;
                    case "ResponsibleAgency":
                        source.ResponsibleAgency = Replace(source.ResponsibleAgency);
                        break;
                    case "Text":
                        source.Text = Replace(source.Text);
                        break;
                    case "Title":
                        source.Title = Replace(source.Title);
                        break;
                }
                return;
            }

            // Everything below needs a person; the person prefixes ("PersonName", "Fact",
            // "LdsFact", "SpouseFact") exclude one another, so at most one block below runs.
            if (person == null)
                return;

            // handle possible name change
            if (lbi.Name.StartsWith("PersonName", StringComparison.OrdinalIgnoreCase))
            {
                // The name is found by scanning and comparing ids; enumItems[1] is the name id
                // placed there by FindNameMatch.
                foreach (Name name in person.Names.Names)
                {
                    if (enumItems[1] != name.Id)
                        continue;

                    // For example, "PersonNameGivenName" becomes "GivenName" and
                    // "PersonNameCitationRole" becomes "CitationRole".
                    string nameModifier = lbi.Name.Replace("PersonName", string.Empty);
                    switch (nameModifier)
                    {
                        case "Names":
                            name.Names = Replace(name.Names);
                            break;
                        case "Surname":
                            name.Surname = Replace(name.Surname);
                            break;
                        case "Nickname":
                            name.Nickname = Replace(name.Nickname);
                            break;
                        case "Prefix":
                            name.Prefix = Replace(name.Prefix);
                            break;
                        case "Suffix":
                            name.Suffix = Replace(name.Suffix);
                            break;
                        case "SurnamePrefix":
                            name.SurnamePrefix = Replace(name.SurnamePrefix);
                            break;
                        case "GivenName":
                            name.GivenName = Replace(name.GivenName);
                            break;
                        case "Note":
                            name.Note = Replace(name.Note);
                            break;
                        default:
                            // handle possible name citation change
                            if (nameModifier.StartsWith("Citation", StringComparison.OrdinalIgnoreCase))
                                ProcessCitations(name.Citations, enumItems[2], nameModifier);
                            break;
                    }
                }
            }

            // handle possible fact change
            if (lbi.Name.StartsWith("Fact", StringComparison.OrdinalIgnoreCase))
            {
                // Plain facts only; LDS and spouse facts have their own blocks because their keys
                // start with a different prefix.
                Fact fact = person.Facts.Find(enumItems[1]);
                // The remainder, such as "Place" or "AddressLine1", selects the field; for
                // addresses and citations the child id is enumItems[2].
                string factModifier = lbi.Name.Replace("Fact", string.Empty);
                switch (factModifier)
                {
                    case "Details":
                        fact.Details = Replace(fact.Details);
                        break;
                    case "Place":
                        fact.PlaceDetails.Description = Replace(fact.PlaceDetails.Description);
                        break;
                    case "Note":
                        fact.Note = Replace(fact.Note);
                        break;
                    case "Cause":
                        fact.Cause = Replace(fact.Cause);
                        break;
                    case "ResponsibleAgency":
                        fact.ResponsibleAgency = Replace(fact.ResponsibleAgency);
                        break;
                    default:
                        // handle possible fact address change
                        if (factModifier.StartsWith("Address", StringComparison.OrdinalIgnoreCase))
                            ProcessAddress(fact.Addresses, enumItems[2], factModifier);
                        // handle possible fact citation change
                        if (factModifier.StartsWith("Citation", StringComparison.OrdinalIgnoreCase))
                            ProcessCitations(fact.Citations, enumItems[2], factModifier);
                        break;
                }
            }

            // handle possible LDS fact change
            if (lbi.Name.StartsWith("LdsFact", StringComparison.OrdinalIgnoreCase))
            {
                // LDS keys come from the same FindFactMatch fields, but this switch rewrites
                // Details, Place and Note directly, and addresses and citations through the
                // default case.
                Fact ldsFact = person.LDSFacts.Find(enumItems[1]);
                string ldsModifier = lbi.Name.Replace("LdsFact", string.Empty);
                switch (ldsModifier)
                {
                    case "Details":
                        ldsFact.Details = Replace(ldsFact.Details);
                        break;
                    case "Place":
                        ldsFact.PlaceDetails.Description = Replace(ldsFact.PlaceDetails.Description);
                        break;
                    case "Note":
                        ldsFact.Note = Replace(ldsFact.Note);
                        break;
                    default:
                        if (ldsModifier.StartsWith("Address", StringComparison.OrdinalIgnoreCase))
                            ProcessAddress(ldsFact.Addresses, enumItems[2], ldsModifier);
                        if (ldsModifier.StartsWith("Citation", StringComparison.OrdinalIgnoreCase))
                            ProcessCitations(ldsFact.Citations, enumItems[2], ldsModifier);
                        break;
                }
            }

            // handle possible spouseRelationship change
            if (!lbi.Name.StartsWith("SpouseFact", StringComparison.OrdinalIgnoreCase))
                return;

            // The "-" id marks "not found" and is checked after the loop.
            IndividualFact spouseFact = new IndividualFact();
            spouseFact.Id = "-";
            foreach (SpouseRelationship sr in person.SpouseRelationships)
            {
                // Each relationship's marriage is checked before its divorce, and the first fact
                // with a matching id wins.
                if (sr.Marriage.Id == enumItems[1])
                {
                    spouseFact = sr.Marriage;
                    break;
                }
                if (sr.Divorce.Id == enumItems[1])
                {
                    spouseFact = sr.Divorce;
                    break;
                }
            }
            // Returns with no change when no spouse fact has the id from the Uid.
            if (spouseFact.Id == "-")
                return;

            // Removing "SpouseFact" gives the same field names used for plain facts.
            string spouseModifier = lbi.Name.Replace("SpouseFact", string.Empty);
            switch (spouseModifier)
            {
                case "Details":
                    spouseFact.Details = Replace(spouseFact.Details);
                    break;
                case "Place":
                    spouseFact.PlaceDetails.Description = Replace(spouseFact.PlaceDetails.Description);
                    break;
                case "Note":
                    spouseFact.Note = Replace(spouseFact.Note);
                    break;
                case "Cause":
                    spouseFact.Cause = Replace(spouseFact.Cause);
                    break;
                case "ResponsibleAgency":
                    spouseFact.ResponsibleAgency = Replace(spouseFact.ResponsibleAgency);
                    break;
                default:
                    if (spouseModifier.StartsWith("Address", StringComparison.OrdinalIgnoreCase))
                        ProcessAddress(spouseFact.Addresses, enumItems[2], spouseModifier);
                    if (spouseModifier.StartsWith("Citation", StringComparison.OrdinalIgnoreCase))
                        ProcessCitations(spouseFact.Citations, enumItems[2], spouseModifier);
                    break;
            }
        }

        /// <summary>
        /// handle possible address change
        /// </summary>
        /// <param name="addresses">either repository address or fact address</param>
        private void ProcessAddress(AddressCollection addresses, string addressId, string addressTypeString)
        {
            // Changes only the address whose id matches; addressTypeString is the key with its
            // owner prefix already removed, such as "AddressFax".
            foreach (Address a in addresses.Addresses)
            {
                if (a.Id != addressId)
                    continue;

                // A key that matches no case leaves the address unchanged.
                switch (addressTypeString)
                {
                    case "AddressLine1":
                        a.Line1 = Replace(a.Line1);
                        break;
                    case "AddressLine2":
                        a.Line2 = Replace(a.Line2);
                        break;
                    case "AddressLine3":
                        a.Line3 = Replace(a.Line3);
                        break;
                    case "AddressCity":
                        a.City = Replace(a.City);
                        break;
                    case "AddressState":
                        a.State = Replace(a.State);
                        break;
                    case "AddressCountry":
                        a.Country = Replace(a.Country);
                        break;
                    case "AddressPostalCode":
                        a.PostalCode = Replace(a.PostalCode);
                        break;
                    case "AddressPhone":
                        a.Phone = Replace(a.Phone);
                        break;
                    case "AddressFax":
                        a.Fax = Replace(a.Fax);
                        break;
                    case "AddressWWW":
                        a.WWW = Replace(a.WWW);
                        break;
                    case "AddressEmail":
                        a.Email = Replace(a.Email);
                        break;
                }
            }
        }

        /// <summary>
        /// handle possible citation change
        /// </summary>
        private void ProcessCitations(CitationCollection citations, string citationId, string citationTypeString)
        {
            // Same id-then-field pattern as ProcessAddress; citationTypeString is a key such as
            // "CitationPage".
            foreach (Citation c in citations.Citations)
            {
                if (c.Id != citationId)
                    continue;

                switch (citationTypeString)
                {
                    case "CitationNote":
                        c.Note = Replace(c.Note);
                        break;
                    case "CitationRole":
                        c.Role = Replace(c.Role);
                        break;
                    case "CitationPage":
                        c.Page = Replace(c.Page);
                        break;
                    case "CitationText":
                        c.Text = Replace(c.Text);
                        break;
                }
            }
        }

        /// <summary>
        /// Decides whether one field is listed. Null or empty fields never match.
        /// </summary>
        private bool Match(string searchString)
        {
            if (String.IsNullOrEmpty(searchString))
                return false;

            // Whole-word mode escapes the term and surrounds it with \b. For example, "Ann"
            // matches in "Ann Lee" but not in "Anna".
            if (MatchWholeWords)
            {
                RegexOptions regexOptions = MatchCase ? RegexOptions.Singleline : RegexOptions.Singleline | RegexOptions.IgnoreCase;
                // Singleline only changes how '.' behaves, and Regex.Escape leaves no unescaped
                // '.', so the option has no effect here.
                return Regex.Match(searchString, "\\b" + Regex.Escape(findText) + "\\b", regexOptions).Success;
            }

            // Plain mode is a culture-aware substring test; for example, with Match case off,
            // "lee" is found in "Ann Lee".
            return searchString.IndexOf(findText, MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Applies the same rules as Match to rewrite every occurrence in one field value.
        /// </summary>
        private string Replace(string original)
        {
            // An empty term returns the value unchanged; this also keeps ReplaceString from
            // receiving an empty oldValue.
            if (findText != String.Empty)
            {
            RegexOptions regexOptions = MatchCase ? RegexOptions.Singleline : RegexOptions.Singleline | RegexOptions.IgnoreCase;
            // In whole-word mode replaceText is a .NET regex replacement pattern, so '$' sequences
            // in it act as substitutions; the ReplaceString path inserts it literally.
            return (MatchWholeWords)
                ? Regex.Replace(original, "\\b" + Regex.Escape(findText) + "\\b", replaceText, regexOptions)
                : ReplaceString(original, findText, replaceText, MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
            }
            else
                return original;
        }

        /// <summary>
        /// This function returns a new string in which all occurrences of a 
        /// specified string in the current instance are replaced with another 
        /// specified string according the parameters specified.
        /// </summary>
        public static string ReplaceString(String originalString, String oldValue, String newValue, StringComparison comparison)
        {
            // Copies the text between matches and puts newValue in place of each match. The search
            // resumes after the end of each match, so matches never overlap and newValue is never
            // searched again.
            StringBuilder sb = new StringBuilder();
            int previousIndex = 0;
            // An empty oldValue would be found at the same index forever, because index would
            // never advance; callers must pass a non-empty value.
            int index = originalString.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(originalString.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // The skip uses oldValue.Length. For "abcabc" with "b" → "X": matches at 1 and 4
                // give "a" + "X" + "ca" + "X" + "c" = "aXcaXc".
                index += oldValue.Length;
                previousIndex = index;
                index = originalString.IndexOf(oldValue, index, comparison);
            }
            // The tail after the last match is appended; with no match at all the whole string is
            // copied unchanged.
            sb.Append(originalString.Substring(previousIndex));
            return sb.ToString();
        }

        #endregion
    }
}

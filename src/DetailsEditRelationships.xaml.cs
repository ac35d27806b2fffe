/*
 * Code-behind for a WPF control that edits the current person's parents, children, siblings and
 * spouses, and the facts of the selected spouse relationship. SpouseRelationshipDataContext holds
 * a working copy of that spouse relationship: marriage, divorce, note, facts and LDS facts.
 * UpdateRelationships can write that copy to both partners through RelationshipHelper, and it then
 * reloads the copy from the current person's stored relationship. When the current person changes,
 * pending edits are written back for the old person before the context is rebound and reloaded.
 * Each edit ends by raising property-change notifications and People.OnContentChanged so other
 * views refresh.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for DetailsEditRelationships.xaml
    /// </summary>
    public sealed partial class DetailsEditRelationships
    {
        /// <summary>
        /// Working copy of the selected spouse relationship plus the person it belongs to. It is
        /// created before InitializeComponent, but it only becomes the DataContext in
        /// PeopleOnCurrentChanged.
        /// </summary>
        public RelationshipDataContext SpouseRelationshipDataContext { get; set; }
        /// <summary>
        /// True while PeopleOnCurrentChanged selects modifier entries in code, so
        /// ParentChildListbox_SelectionChanged does not treat those selections as user edits and
        /// write them back.
        /// </summary>
        private bool _updating;

        public DetailsEditRelationships()
        {
            // Called before InitializeComponent, so it runs before any control declared in the
            // XAML exists.
            if (App.Globalization)
                Languages.DetailsEditRelationshipsUserControlLangText();
            SpouseRelationshipDataContext = new RelationshipDataContext();
            InitializeComponent();

            // Each add button starts out with the label and CommandParameter of the first entry in
            // its combo box. AddNewEvent later reads the tag from this CommandParameter. The combo
            // box must already hold at least one item after InitializeComponent, or Items[0]
            // throws.
            FamilyEventAddButton.Content = Res.PersonDetails_Add + (string)((EnumPair)FamilyEventComboBox.Items[0]).LocalizedDescription;
            FamilyEventAddButton.CommandParameter = (EnumPair)FamilyEventComboBox.Items[0];
            LDSFamilyEventAddButton.Content = Res.PersonDetails_Add + (string)((EnumPair)LDSFamilyEventComboBox.Items[0]).LocalizedDescription;
            LDSFamilyEventAddButton.CommandParameter = (EnumPair)LDSFamilyEventComboBox.Items[0];

            // The person is also assigned directly, so the context has a person before the first
            // CurrentChanged event arrives.
            Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
            SpouseRelationshipDataContext.Person = Data.Instance.People.Current;
        }

        private void PeopleOnCurrentChanged(object sender, System.EventArgs e)
        {
            // At this point SpouseRelationshipDataContext.Person is still the previous person.
            // Syncing now writes that person's unsaved spouse edits to both partners before the
            // context switches; skipping this step would drop them.
            UpdateRelationships(true, false);
            SpouseRelationshipDataContext.Person = Data.Instance.People.Current;
            // After the person is swapped, the context is re-assigned as DataContext and then
            // reloaded without syncing. Syncing here would push the old working copy onto the new
            // person's relationship.
            DataContext = SpouseRelationshipDataContext;
            UpdateRelationships(false, false);

            // The modifier lists are repositioned under the _updating guard, and this is skipped
            // entirely while the application is loading.
            _updating = true;
            if (ApplicationViewManager.Instance.CurrentAction != ApplicationViewManager.ApplicationAction.Loading)
            {
                UpdadeParentChildModifiers();
                UpdadeChildParentModifiers();
            }
            _updating = false;

            // The relationship-events subview belonged to the previous person's spouse
            // relationship, so it is closed back to the relationships view.
            if (DetailsViewManager.Instance.CurrentView == DetailsViewManager.DetailsView.EditRelationshipEvents)
                DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationships;
        }

        /// <summary>
        /// Runs on every visibility change, whether the control is shown or hidden, but moves focus
        /// only while the relationships editor is the active view.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DetailsViewManager.Instance.CurrentView == DetailsViewManager.DetailsView.EditRelationships)
                DoneEditRelationshipButton.Focus();
        }

        /// <summary>
        /// Leaves edit mode and raises OnContentChanged so the rest of the application sees the
        /// edits.
        /// </summary>
        private void DoneEditRelationshipButton_Click(object sender, RoutedEventArgs e)
        {
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
            Data.Instance.People.OnContentChanged();
        }

        /// <summary>
        /// Stores the new status for both partners and notifies both of them. It then shows the
        /// divorce date and "to" label only for Former, and reloads without syncing or resetting
        /// the status list. The reload lets LoadSpouseRelationship add or hide the divorce entry
        /// and the status-dependent facts.
        /// </summary>
        private void SpouseStatusListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SpouseStatusListbox.SelectedItem == null)
                return;
            if (SpousesCombobox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;
            
            RelationshipHelper.UpdateSpouseStatus(Data.Instance.People.Current, (Person)SpousesCombobox.SelectedItem, (SpouseModifier)SpouseStatusListbox.SelectedItem);
            Data.Instance.People.Current.OnPropertyChanged("SpouseRelationships");
            ((Person)SpousesCombobox.SelectedItem).OnPropertyChanged("SpouseRelationships");

            DivorceDatePicker.Visibility = (SpouseModifier) SpouseStatusListbox.SelectedItem == SpouseModifier.Former ? Visibility.Visible : Visibility.Collapsed;
            ToLabel.Visibility = (SpouseModifier)SpouseStatusListbox.SelectedItem == SpouseModifier.Former ? Visibility.Visible : Visibility.Collapsed;
            UpdateRelationships(false, false);
        }

        private void SpousesCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the working copy from the relationship with the newly chosen spouse and sets
            // the status list from it. No sync happens here, because syncing would copy the
            // previous spouse's data onto the new one.
            UpdateRelationships(false, true);
        }

        /// <summary>
        /// Points the modifier list at the stored modifier of the relationship to the chosen
        /// parent. If several relationships match, the last one wins.
        /// </summary>
        private void ParentsCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ParentsCombobox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;

            var e2 = Data.Instance.People.Current.ParentRelationships.GetEnumerator();
            while (e2.MoveNext())
                if (e2.Current.RelationTo.Equals((Person)ParentsCombobox.SelectedItem))
                    ParentChildListbox.SelectedItem = e2.Current.ParentChildModifier;
            e2.Dispose();
        }

        /// <summary>
        /// Writes a changed parent modifier to both sides of the link, then adjusts siblings.
        /// Example: switching from Natural to Adopted removes the sibling relationships that exist
        /// through that parent, and switching back to Natural lets UpdateSiblings rebuild them.
        /// </summary>
        private void ParentChildListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_updating)
                return;
            if (ParentChildListbox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;
            
            var person = (Person)ParentsCombobox.SelectedItem;
            var people = Data.Instance.People.Current;

            // Stays false when no parent relationship points at the chosen parent, so nothing is
            // written in that case.
            var changed = false;
            var e2 = people.ParentRelationships.GetEnumerator();
            while (e2.MoveNext())
            {
                var c = e2.Current;
                if (!c.RelationTo.Equals(person)) continue;
                // This value is reassigned for each match rather than accumulated, so only the
                // last matching relationship decides whether the selection differs. Compared as
                // strings: "Natural" vs "Adopted" counts as changed.
                changed = ((string)c.ParentChildModifier.ToString()) != ((string)ParentChildListbox.SelectedItem.ToString());
            }
            e2.Dispose();
            if (!changed)
                return;

            ((ChildRelationship)person.Relationships.Find(people.Id)).ParentChildModifier = (ParentChildModifier)ParentChildListbox.SelectedItem;
            ((ParentRelationship)people.Relationships.Find(person.Id)).ParentChildModifier = (ParentChildModifier)ParentChildListbox.SelectedItem;

            // Witness, adopted and foster links do not make siblings, so sibling links through
            // this parent are dropped.
            if ((ParentChildModifier)ParentChildListbox.SelectedItem == ParentChildModifier.Witness ||
                (ParentChildModifier)ParentChildListbox.SelectedItem == ParentChildModifier.Adopted ||
                (ParentChildModifier)ParentChildListbox.SelectedItem == ParentChildModifier.Foster)
            {
                RelationshipHelper.RemoveSiblingRelationships(Data.Instance.People.Current, (Person) ParentsCombobox.SelectedValue);
            }

            if ((ParentChildModifier)ParentChildListbox.SelectedItem == ParentChildModifier.Natural)
                RelationshipHelper.UpdateSiblings(Data.Instance.People, Data.Instance.People.Current);

            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.Current.OnPropertyChanged("Parents");
        }

        /// <summary>
        /// Asks for confirmation before removing the link in both directions and the sibling links
        /// through that parent.
        /// </summary>
        private void RemoveParentButton_Click(object sender, RoutedEventArgs e)
        {
            if (ParentsCombobox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;

            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Res.PersonDetails_ConfirmRemoveRelationship, Res.PersonDetails_Relationship, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.Yes)
                return;

            RelationshipHelper.RemoveParentChildRelationship(Data.Instance.People.Current, (Person) ParentsCombobox.SelectedValue);
            RelationshipHelper.RemoveSiblingRelationships(Data.Instance.People.Current, (Person)ParentsCombobox.SelectedValue);
            // AreTwoParents is notified only when at least two parents remain after the removal.
            if (Data.Instance.People.Current.Parents.Count >= 2)
                Data.Instance.People.Current.OnPropertyChanged("AreTwoParents");
            Data.Instance.People.Current.OnPropertyChanged("Parents");
            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.Current.OnPropertyChanged("RemoveLoop");
            Data.Instance.People.Current.OnPropertyChanged("Relationship");
            Data.Instance.People.OnContentChanged();
        }

        /// <summary>
        /// Same as ParentsCombobox_SelectionChanged, but reads the current person's child
        /// relationships for the chosen child.
        /// </summary>
        private void ChildrenCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChildrenCombobox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;

            var e2 = Data.Instance.People.Current.ChildRelationships.GetEnumerator();
            while (e2.MoveNext())
                if (e2.Current.RelationTo.Equals((Person)ChildrenCombobox.SelectedItem))
                    ChildParentListbox.SelectedItem = e2.Current.ParentChildModifier;
            e2.Dispose();
        }

        /// <summary>
        /// Mirror of ParentChildListbox_SelectionChanged with the roles swapped. Here the current
        /// person is the parent and the chosen child is the one whose ParentRelationships are
        /// searched. It has no _updating check, but a selection equal to the stored modifier still
        /// returns early through the changed test.
        /// </summary>
        private void ChildParentListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChildParentListbox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;
            if (ChildrenCombobox.SelectedItem == null)
                return;
            
            // The variable names run opposite to their meaning: person is the parent (current) and
            // people is the child.
            var person = Data.Instance.People.Current;
            var people = (Person)ChildrenCombobox.SelectedItem;

            var changed = false;
            var e2 = people.ParentRelationships.GetEnumerator();
            while (e2.MoveNext())
            {
                var c = e2.Current;
                if (!c.RelationTo.Equals(person)) continue;
                changed = ((string)c.ParentChildModifier.ToString()) != ((string)ChildParentListbox.SelectedItem.ToString());
            }
            e2.Dispose();
            if (!changed)
                return;

            ((ChildRelationship)person.Relationships.Find(people.Id)).ParentChildModifier = (ParentChildModifier)ChildParentListbox.SelectedItem;
            ((ParentRelationship)people.Relationships.Find(person.Id)).ParentChildModifier = (ParentChildModifier)ChildParentListbox.SelectedItem;

            if ((ParentChildModifier)ChildParentListbox.SelectedItem == ParentChildModifier.Witness ||
                (ParentChildModifier)ChildParentListbox.SelectedItem == ParentChildModifier.Adopted ||
                (ParentChildModifier)ChildParentListbox.SelectedItem == ParentChildModifier.Foster)
            {
                RelationshipHelper.RemoveSiblingRelationships((Person)ChildrenCombobox.SelectedValue, Data.Instance.People.Current);
            }

            // Siblings are rebuilt for the child, because the child's natural parents changed.
            if ((ParentChildModifier)ChildParentListbox.SelectedItem == ParentChildModifier.Natural)
                RelationshipHelper.UpdateSiblings(Data.Instance.People, people);

            people.OnPropertyChanged("Relationships");
            people.OnPropertyChanged("Parents");
            people.OnPropertyChanged("AreTwoParents");
            people.OnPropertyChanged("RemoveLoop");
            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.Current.OnPropertyChanged("Relationship");
            Data.Instance.People.OnContentChanged();
        }

        /// <summary>
        /// Unlike parent removal, this also rebuilds the trees after removing the child's link to
        /// the current person and the child's sibling links through it.
        /// </summary>
        private void RemoveChildButton_Click(object sender, RoutedEventArgs e)
        {
            if (ChildrenCombobox.SelectedValue == null)
                return;

            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Res.PersonDetails_ConfirmRemoveRelationship, Res.PersonDetails_Relationship, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.Yes)
                return;

            var child = (Person)ChildrenCombobox.SelectedValue;
            RelationshipHelper.RemoveParentChildRelationship(child, Data.Instance.People.Current);
            RelationshipHelper.RemoveSiblingRelationships(child, Data.Instance.People.Current);

            if (child.Parents.Count >= 2)
                child.OnPropertyChanged("AreTwoParents");
            child.OnPropertyChanged("Parents");
            child.OnPropertyChanged("RemoveLoop");
            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.Current.OnPropertyChanged("Relationship");
            Data.Instance.People.OnContentChanged();
            Data.Instance.People.RebuildTrees();
        }

        /// <summary>
        /// Removes only the sibling link between the two people, in both directions, without
        /// touching parent links, then rebuilds the trees.
        /// </summary>
        private void RemoveSiblingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (SiblingsCombobox.SelectedValue == null)
                return;

            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Res.PersonDetails_ConfirmRemoveRelationship, Res.PersonDetails_Relationship, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.Yes)
                return;

            RelationshipHelper.RemoveSiblingRelationshipsOneToOne(Data.Instance.People.Current, (Person)SiblingsCombobox.SelectedValue);
            Data.Instance.People.Current.OnPropertyChanged("SpouseRelationship");
            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.Current.OnPropertyChanged("Relationship");
            Data.Instance.People.OnContentChanged();
            Data.Instance.People.RebuildTrees();
        }

        private void RemoveSpouseButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSpouse();
        }

        private void EditRelationshipEventsButton_Click(object sender, RoutedEventArgs e)
        {
            // Summary is flagged before the view switches, and the flag is cleared again in
            // DoneEditRelationshipFacts_Click after switching back.
            VisibilityAnimation.SetIgnoreFirstTime(Summary, true);
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationshipEvents;
        }

        private void EditLDSRelationshipEventsButton_Click(object sender, RoutedEventArgs e)
        {
            VisibilityAnimation.SetIgnoreFirstTime(Summary, true);
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditLDSRelationshipEvents;
        }

        private void DoneEditRelationshipFacts_Click(object sender, RoutedEventArgs e)
        {
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationships;
            VisibilityAnimation.SetIgnoreFirstTime(Summary, false);
        }

        private void RemoveLDSFamilyEventButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveLDSEvent();
        }

        /// <summary>
        /// Picking an entry updates the add button and adds the event immediately. Resetting
        /// SelectedIndex to -1 re-enters this handler, which then returns at the first check; this
        /// lets the same entry be picked again.
        /// </summary>
        private void LDSFamilyEventComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LDSFamilyEventComboBox.SelectedIndex == -1)
                return;

            // Guards against the handler running before the button field has been set.
            if (LDSFamilyEventAddButton != null)
            {
                LDSFamilyEventAddButton.Content = Res.PersonDetails_Add + (string)((EnumPair)LDSFamilyEventComboBox.SelectedItem).LocalizedDescription;
                LDSFamilyEventAddButton.CommandParameter = (EnumPair)LDSFamilyEventComboBox.SelectedItem;
            }
            AddNewLDSEvent();
            LDSFamilyEventComboBox.SelectedIndex = -1;
        }

        private void LDSFamilyEventAddButton_Click(object sender, RoutedEventArgs e)
        {
            AddNewLDSEvent();
        }

        private void FamilyEventComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FamilyEventComboBox.SelectedIndex == -1)
                return;

            if (FamilyEventAddButton != null)
            {
                FamilyEventAddButton.Content = Res.PersonDetails_Add + (string)((EnumPair)FamilyEventComboBox.SelectedItem).LocalizedDescription;
                FamilyEventAddButton.CommandParameter = (EnumPair)FamilyEventComboBox.SelectedItem;
            }
            AddNewEvent();
            FamilyEventComboBox.SelectedIndex = -1;
        }

        private void FamilyEventAddButton_Click(object sender, RoutedEventArgs e)
        {
            AddNewEvent();
        }

        private void RemoveFamilyEventButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveEvent();
        }

        /// <summary>
        /// Selects the modifier of the relationship to the chosen parent and skips relationships
        /// with no RelationTo. It is called only under the _updating guard.
        /// </summary>
        private void UpdadeParentChildModifiers()
        {
            var person = (Person)ParentsCombobox.SelectedItem;
            var people = Data.Instance.People.Current;

            var e2 = people.ParentRelationships.GetEnumerator();
            while (e2.MoveNext())
            {
                var c = e2.Current;
                if (c.RelationTo == null)
                    continue;
                if (c.RelationTo.Equals(person))
                    ParentChildListbox.SelectedItem = c.ParentChildModifier;
            }
            e2.Dispose();
        }

        /// <summary>
        /// Child-side counterpart of UpdadeParentChildModifiers, reading the current person's child
        /// relationships for the chosen child.
        /// </summary>
        private void UpdadeChildParentModifiers()
        {
            var person = (Person)ChildrenCombobox.SelectedItem;
            var people = Data.Instance.People.Current;

            var e2 = people.ChildRelationships.GetEnumerator();
            while (e2.MoveNext())
            {
                var c = e2.Current;
                if (c.RelationTo == null)
                    continue;
                if (c.RelationTo.Equals(person))
                    ChildParentListbox.SelectedItem = c.ParentChildModifier;
            }
            e2.Dispose();
        }

        /// <summary>
        /// Copies one stored spouse relationship into the working copy. SpouseFacts holds every
        /// fact, but SpouseDisplayFacts depends on the status. Example: a Current relationship with
        /// facts tagged RelationshipTermination and Census shows Marriage and Census. Once it is
        /// Former it shows Marriage, Divorce, Termination and Census.
        /// </summary>
        private void LoadSpouseRelationship(SpouseRelationship spouseRelationship)
        {
            SpouseRelationshipDataContext.Marriage = spouseRelationship.Marriage;
            SpouseRelationshipDataContext.Divorce = spouseRelationship.Divorce;
            SpouseRelationshipDataContext.Note = spouseRelationship.Note;
            SpouseRelationshipDataContext.SpouseFacts.Clear();
            SpouseRelationshipDataContext.SpouseFacts.AddRange(spouseRelationship.Facts);
            SpouseRelationshipDataContext.SpouseDisplayFacts.Clear();
            SpouseRelationshipDataContext.SpouseDisplayFacts.Add(spouseRelationship.Marriage);

            if (spouseRelationship.SpouseModifier == SpouseModifier.Former)
            {
                SpouseRelationshipDataContext.SpouseDisplayFacts.Add(spouseRelationship.Divorce);
                SpouseRelationshipDataContext.SpouseDisplayFacts.AddRange(spouseRelationship.Facts);
            }
            else
            {
                // For any non-Former status, facts tagged display name, residential location or
                // relationship termination are kept in SpouseFacts but hidden from the display
                // list.
                var e2 = spouseRelationship.Facts.GetEnumerator();
                while (e2.MoveNext())
                {
                    var c = e2.Current;
                    var tag = (string)c.Tag;
                    if (tag == ((string)Res.PersonDetails_DisplayName) ||
                        tag == ((string)Res.PersonDetails_ResidentialLocation) ||
                        tag == ((string)Res.PersonDetails_RelationshipTermination))
                        continue;
                    SpouseRelationshipDataContext.SpouseDisplayFacts.Add(c);
                }
                e2.Dispose();
            }

            SpouseRelationshipDataContext.SpouseLDSFacts.Clear();
            SpouseRelationshipDataContext.SpouseLDSFacts.AddRange(spouseRelationship.LDSFacts);
            SpouseRelationshipDataContext.Note = spouseRelationship.Note;
        }

        /// <summary>
        /// What gets removed depends on the fact's tag. Relationship information removes the whole
        /// spouse, after confirmation, and leaves the events subview. Divorce information is undone
        /// by setting the status back to Current, which runs the status handler. Any other fact is
        /// dropped from SpouseFacts. The final call syncs the result to both partners.
        /// </summary>
        private void RemoveEvent()
        {
            if (FamilyEvents.SelectedItem == null)
                return;
            var fact = (Fact)FamilyEvents.SelectedItem;
            var tag = (string)fact.Tag;
            if (tag == ((string)Res.PersonDetails_RelationshipInformation))
            {
                RemoveSpouse();
                DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationships;
                VisibilityAnimation.SetIgnoreFirstTime(Summary, false);
            }
            else if (tag == ((string)Res.PersonDetails_DivorceInformation))
            {
                SpouseStatusListbox.SelectedItem = SpouseModifier.Current;
            }
            else
            {
                SpouseRelationshipDataContext.SpouseFacts.Remove(fact);
            }
            UpdateRelationships();
        }

        private void AddNewEvent()
        {
            var individualFact = new IndividualFact();
            // The tag comes from the EnumPair's Description, not its LocalizedDescription, and is
            // compared against the resource strings below.
            var tag = ((EnumPair) FamilyEventAddButton.CommandParameter).Description;
            individualFact.Tag = tag;

            // Relationship information is not stored as a fact; the relationship already exists,
            // so the call only syncs and reloads.
            if (((string)tag) == ((string)Res.PersonDetails_RelationshipInformation))
            {
                UpdateRelationships();
                return;
            }
            if (((string)tag) == ((string)Res.PersonDetails_DivorceInformation))
            {
                SpouseStatusListbox.SelectedItem = SpouseModifier.Former;
                UpdateRelationships();
                return;
            }
            // Termination and display-name facts are stored, and they also switch the status to
            // Former, which the display list requires before it shows them.
            if (((string)tag) == ((string)Res.PersonDetails_RelationshipTermination) ||
                ((string)tag) == ((string)Res.PersonDetails_DisplayName))
            {
                SpouseRelationshipDataContext.SpouseFacts.Add(individualFact);
                SpouseStatusListbox.SelectedItem = SpouseModifier.Former;
                UpdateRelationships();
                return;
            }
            SpouseRelationshipDataContext.SpouseFacts.Add(individualFact);
            UpdateRelationships();
        }

        /// <summary>
        /// Removes the chosen LDS fact from the working copy and syncs it to both partners.
        /// </summary>
        private void RemoveLDSEvent()
        {
            if (LDSFamilyEvents.SelectedItem == null)
                return;

            var fact = (Fact)LDSFamilyEvents.SelectedItem;
            SpouseRelationshipDataContext.SpouseLDSFacts.Remove(fact);
            UpdateRelationships();
        }

        /// <summary>
        /// Every add creates a sealing fact, whichever LDS entry was chosen, and syncs it to both
        /// partners.
        /// </summary>
        private void AddNewLDSEvent()
        {
            var sp2 = new LDSSpouseSealingFact();
            sp2.Tag = Res.PersonDetails_SealingInformation;
            SpouseRelationshipDataContext.SpouseLDSFacts.Add(sp2);
            UpdateRelationships();
        }

        /// <summary>
        /// Both flags default to true, for use after an edit. Callers pass (true,false) before
        /// switching person, (false,false) to reload only, and (false,true) when the spouse
        /// selection changes. The method does nothing without a selected spouse or a current
        /// person.
        /// </summary>
        private void UpdateRelationships(bool syncToOtherPerson = true, bool updateSpouseModifier = true)
        {
            if (SpousesCombobox.SelectedItem == null)
                return;
            if (Data.Instance.People.Current == null)
                return;

            if (syncToOtherPerson)
            {
                // Marriage, divorce, facts, LDS facts and note are written from the working copy
                // to both partners of the selected pair.
                RelationshipHelper.UpdateMarriage(SpouseRelationshipDataContext.Person, (Person)SpousesCombobox.SelectedItem, SpouseRelationshipDataContext.Marriage);
                RelationshipHelper.UpdateDivorce(SpouseRelationshipDataContext.Person, (Person)SpousesCombobox.SelectedItem, SpouseRelationshipDataContext.Divorce);
                RelationshipHelper.UpdateSpouseFacts(SpouseRelationshipDataContext.Person, (Person)SpousesCombobox.SelectedItem, SpouseRelationshipDataContext.SpouseFacts);
                RelationshipHelper.UpdateSpouseLDSFacts(SpouseRelationshipDataContext.Person, (Person)SpousesCombobox.SelectedItem, SpouseRelationshipDataContext.SpouseLDSFacts);
                RelationshipHelper.UpdateSpouseNote(SpouseRelationshipDataContext.Person, (Person)SpousesCombobox.SelectedItem, SpouseRelationshipDataContext.Note);
            }

            // The working copy is reloaded from the stored relationship so the display list
            // reflects the saved state. If no relationship matches the selected spouse, the
            // working copy keeps its previous contents.
            var e = SpouseRelationshipDataContext.Person.SpouseRelationships.GetEnumerator();
            while (e.MoveNext())
            {
                var c = e.Current;
                if (!c.RelationTo.Equals((Person)SpousesCombobox.SelectedItem))
                    continue;
                if (updateSpouseModifier)
                    SpouseStatusListbox.SelectedItem = c.SpouseModifier;
                LoadSpouseRelationship(c);
            }
            e.Dispose();
        }

        /// <summary>
        /// Shared by the remove-spouse button and RemoveEvent. Nothing changes unless the user
        /// confirms; after the relationship is removed, notifications are raised and the trees
        /// rebuilt.
        /// </summary>
        private void RemoveSpouse()
        {
            if (SpousesCombobox.SelectedValue == null)
                return;

            MessageBoxResult result = MessageBox.WPFMessageBox.Show(Res.PersonDetails_ConfirmRemoveRelationship, Res.PersonDetails_Relationship, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.Yes)
                return;

            RelationshipHelper.RemoveSpouseRelationship(Data.Instance.People.Current, (Person)SpousesCombobox.SelectedValue);
            Data.Instance.People.Current.OnPropertyChanged("SpouseRelationships");
            Data.Instance.People.Current.OnPropertyChanged("Relationship");
            Data.Instance.People.Current.OnPropertyChanged("Relationships");
            Data.Instance.People.OnContentChanged();
            Data.Instance.People.RebuildTrees();
        }
    }
}

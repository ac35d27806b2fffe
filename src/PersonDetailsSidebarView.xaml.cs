/*
 * Wires the sidebar's people list, family-load and visibility events, and the next-member
 * recommendations raised by the Add and AddExisting child screens. A blue combo box and an add
 * button both lead into the Add screen: choosing a relationship sets which option panels show,
 * presets the relationship text and surname, and then switches DetailsViewManager's current view.
 * The add button's caption and CommandParameter come from SetNextFamilyMemberAction, called when
 * the DataContext changes or when a child screen recommends someone, and a click copies that
 * parameter into the combo box. The remaining buttons only switch the details view or the
 * application view.
 */
namespace Telvozo.MyFamilyTree {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Input = System.Windows.Input;
	using System.Windows.Data;
	using LocalizedResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

	/// <summary>
	/// Interaction logic for PersonDetailsSidebarView.xaml
	/// </summary>
	public sealed partial class PersonDetailsSidebarView : UserControl {

		public PersonDetailsSidebarView() {
			InitializeComponent();

			// Fill the people list with everyone in the family
			DetailsList.PeopleListView.ItemsSource = new ListCollectionView(Data.Instance.People);


			// When a new family is loaded, the search filter is cleared so the list isn't narrowed
			// by text typed for the previous family.
			Data.Instance.Family.NewFamilyLoaded += new EventHandler<DataContentChangedEventArgs>(Family_NewFamilyLoaded);


			// Make sure the control tells us when it becomes visible
			this.DetailsInfo.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DetailsInfo_IsVisibleChanged);


			// Make sure we know when someone on the child screens recommends to go to the next screen
			this.Add.RecommendNextFamilyMemberEvent += new EventHandler<NextFamilyMemberEventArgs>(Add_RecommendNextFamilyMember);
			// Both child screens share one handler, so either of them can change what the add
			// button offers next.
			this.AddExisting.RecommendNextFamilyMemberEvent += new EventHandler<NextFamilyMemberEventArgs>(Add_RecommendNextFamilyMember);

		}

		void Family_NewFamilyLoaded(object sender, DataContentChangedEventArgs e) {
			DetailsList.FilterTextBox.Text = string.Empty;
		}


		/// <summary>
		/// The view switches to Add first. If a recommendation is stored in CommandParameter, it is
		/// selected in the combo box, and the combo box's selection then becomes FamilyMemberToAdd.
		/// </summary>
		private void FamilyMemberAddButton_Click(object sender, RoutedEventArgs e) {
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Add;

			// Pick the next thing to be added
			if (FamilyMemberAddButton.CommandParameter != null)
				BlueButtonComboBox.SelectedItem = (FamilyMemberComboBoxValue)FamilyMemberAddButton.CommandParameter;
			Add.FamilyMemberToAdd = (FamilyMemberComboBoxValue)BlueButtonComboBox.SelectedItem;
		}


		/// <summary>
		/// SelectedIndex becomes -1 when DetailsInfo_IsVisibleChanged resets the combo box, so that
		/// reset doesn't reconfigure the Add screen.
		/// </summary>
		private void FamilyMemberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Nothing is selected (the list was reset), so there is nothing to do
			if (BlueButtonComboBox.SelectedIndex == -1)
				return;

			// These stay empty unless a case below sets them, so the Add screen's fields are
			// cleared for Existing, Separator and Unrelated.
			string surname = string.Empty;
			string familymembertext = string.Empty;
			bool addExisting = false;

			// Start from the default layout of the add screen
			Add.IsAdoptedPanel.Visibility = Visibility.Collapsed;
			Add.IsDivorcedPanel.Visibility = Visibility.Collapsed;
			Add.IsNaturalPanel.Visibility = Visibility.Collapsed;
			Add.AddSummary.Visibility = Visibility.Visible;

			switch ((FamilyMemberComboBoxValue)BlueButtonComboBox.SelectedItem) {
				case FamilyMemberComboBoxValue.Daughter:
					familymembertext = LocalizedResources.PersonDetails_Daughter;
					// A child takes the first spouse's surname when the current person is female
					// and that spouse is male, or the current person's own surname when he is
					// male. Example: a woman with no spouses gets an empty surname.
					if ((Data.Instance.People.Current.Biology.Gender == Gender.Female) && (Data.Instance.People.Current.Spouses.Count > 0) && (Data.Instance.People.Current.Spouses[0].Biology.Gender == Gender.Male))
						surname = Data.Instance.People.Current.Spouses[0].PrimaryName.Surname;
					else if (Data.Instance.People.Current.Biology.Gender == Gender.Male)
						surname = Data.Instance.People.Current.PrimaryName.Surname;
					Add.IsAdoptedPanel.Visibility = Visibility.Visible;
					// Index 0 is the default entry of the parent/child options shown with the
					// adopted panel.
					Add.ParentChildListbox.SelectedIndex = 0;
					break;
				case FamilyMemberComboBoxValue.Existing:
					addExisting = true;
					break;
				case FamilyMemberComboBoxValue.Father:
					familymembertext = LocalizedResources.PersonDetails_Father;
					// A father is given the current person's surname. A mother gets none because
					// surnames can't be assumed across the maternal line here.
					surname = Data.Instance.People.Current.PrimaryName.Surname;
					Add.IsNaturalPanel.Visibility = Visibility.Visible;
					// The index is 0 when the person has fewer than two natural parents and 1
					// otherwise. For example, a person who already has two natural parents gets
					// index 1.
					Add.ChildParentListbox.SelectedIndex = (Data.Instance.People.Current.NaturalParents.Count < 2) ? 0 : 1;
					break;
				case FamilyMemberComboBoxValue.Mother:
					familymembertext = LocalizedResources.PersonDetails_Mother;
					Add.IsNaturalPanel.Visibility = Visibility.Visible;
					Add.ChildParentListbox.SelectedIndex = (Data.Instance.People.Current.NaturalParents.Count < 2) ? 0 : 1;
					break;
				// Separator keeps the default layout but still moves on to the Add view below.
				case FamilyMemberComboBoxValue.Separator:
					break;
				case FamilyMemberComboBoxValue.Sister:
					familymembertext = LocalizedResources.PersonDetails_Sister;
					surname = Data.Instance.People.Current.PrimaryName.Surname;
					break;
				case FamilyMemberComboBoxValue.Son:
					familymembertext = LocalizedResources.PersonDetails_Son;
					if ((Data.Instance.People.Current.Biology.Gender == Gender.Female) && (Data.Instance.People.Current.Spouses.Count > 0) && (Data.Instance.People.Current.Spouses[0].Biology.Gender == Gender.Male))
						surname = Data.Instance.People.Current.Spouses[0].PrimaryName.Surname;
					else if (Data.Instance.People.Current.Biology.Gender == Gender.Male)
						surname = Data.Instance.People.Current.PrimaryName.Surname;
					Add.IsAdoptedPanel.Visibility = Visibility.Visible;
					Add.ParentChildListbox.SelectedIndex = 0;
					break;
				case FamilyMemberComboBoxValue.Spouse:
					familymembertext = LocalizedResources.PersonDetails_SpousePartner;
					Add.IsDivorcedPanel.Visibility = Visibility.Visible;
					// The index is 0 when the person has no spouses yet and 1 when at least one
					// already exists.
					Add.SpouseStatusListbox.SelectedIndex = (Data.Instance.People.Current.Spouses.Count == 0) ? 0 : 1;
					break;
				case FamilyMemberComboBoxValue.Brother:
					familymembertext = LocalizedResources.PersonDetails_Brother;
					surname = Data.Instance.People.Current.PrimaryName.Surname;
					break;
				case FamilyMemberComboBoxValue.Unrelated:
					// An unrelated person has no relationship to summarise, so the summary is
					// hidden.
					Add.AddSummary.Visibility = Visibility.Collapsed;
					break;
			}


			// If this was the Existing choice, then go to the Existing page
			DetailsViewManager.Instance.CurrentView = addExisting ? DetailsViewManager.DetailsView.AddExisting : DetailsViewManager.DetailsView.Add;
			// These are written after the switch for every choice, Existing included, so values
			// left over from an earlier choice are always replaced.
			Add.FamilyMemberToAdd = (FamilyMemberComboBoxValue)BlueButtonComboBox.SelectedItem;
			Add.Relationship.Text = familymembertext;
			Add.SurnameInputTextBox.Text = surname;
		}


		/// <summary>
		/// The handler tests this control's own IsVisible, not DetailsInfo's. Whenever it is
		/// visible, the combo box returns to "-- add --".
		/// </summary>
		void DetailsInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if (IsVisible) {
				// Give the add button the keyboard focus
				FamilyMemberAddButton.Focus();
				// Reset the add listbox back to "-- add --"
				BlueButtonComboBox.SelectedIndex = -1;
			}

			// People content is signalled as changed on every visibility change, whether the
			// control was shown or hidden.
			Data.Instance.People.OnContentChanged(); 
		}


		private void EditPhotosAndStoryButton_Click(object sender, RoutedEventArgs e) {
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonPhotosAndStoryView;
		}

		private void EditButton_Click(object sender, RoutedEventArgs e) {
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Edit;
		}

		private void EditAttachmentsButton_Click(object sender, RoutedEventArgs e) {
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonAttachmentsView;
		}


		private void EditRelationshipsButton_Click(object sender, RoutedEventArgs e) {
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditRelationships;
		}


		private void EditGeneticsButton_Click(object sender, RoutedEventArgs e) {
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.EditGenetics;
		}


		private void EditAudioVideoButton_Click(object sender, RoutedEventArgs e) {
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PersonAudioAndVideoView;
		}


		/// <summary>
		/// Only a non-null DataContext rebuilds the button, because Current must be available for
		/// SetFamilyMemberAddButton.
		/// </summary>
		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// Set up the family member button. Do it up here and not in the ctor since the data may not yet be loaded!
			if (this.DataContext != null) {
				SetFamilyMemberAddButton();
			}
		}


		private void Add_RecommendNextFamilyMember(object sender, NextFamilyMemberEventArgs e) {
			SetNextFamilyMemberAction(e.FamilyMember);
		}


		/// <summary>
		/// The value is stored as CommandParameter so the next click on the add button preselects
		/// it.
		/// </summary>
		private void SetNextFamilyMemberAction(FamilyMemberComboBoxValue value) {
			string add = string.Empty;

			FamilyMemberAddButton.CommandParameter = value;

			// Values with no case here (Existing, Separator, Unrelated) leave add empty, so the
			// caption becomes the Add label followed by a space.
			switch (value) {
				case FamilyMemberComboBoxValue.Father:
					add = LocalizedResources.PersonDetails_Father;
					break;
				case FamilyMemberComboBoxValue.Mother:
					add = LocalizedResources.PersonDetails_Mother;
					break;
				case FamilyMemberComboBoxValue.Sister:
					add = LocalizedResources.PersonDetails_Sister;
					break;
				case FamilyMemberComboBoxValue.Son:
					add = LocalizedResources.PersonDetails_Son;
					break;
				case FamilyMemberComboBoxValue.Daughter:
					add = LocalizedResources.PersonDetails_Daughter;
					break;
				case FamilyMemberComboBoxValue.Spouse:
					add = LocalizedResources.PersonDetails_SpousePartner;
					break;
				case FamilyMemberComboBoxValue.Brother:
					add = LocalizedResources.PersonDetails_Brother;
					break;
			}

			// The relation name is lowercased for use within the caption.
			FamilyMemberAddButton.Content = LocalizedResources.PersonDetails_Add + " " + add.ToLowerInvariant();
		}


		/// <summary>
		/// Example: a person with one parent gets "Add mother", and one with two parents gets "Add
		/// spouse". This counts Parents, not NaturalParents.
		/// </summary>
		private void SetFamilyMemberAddButton() {
			// If at least 2 parents in list, add spouse, else add parents
			SetNextFamilyMemberAction((Data.Instance.People.Current.Parents.Count >= 2) ? FamilyMemberComboBoxValue.Spouse : FamilyMemberComboBoxValue.Mother);
		}
	}
}

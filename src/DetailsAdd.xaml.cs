using System;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Adds a new person to the family as the current person's father, mother, brother, sister,
	/// spouse, son or daughter, or unrelated.
	/// </summary>
	public sealed partial class DetailsAdd : UserControl
	{
		private FamilyMemberComboBoxValue _familyMemberToAdd;

		/// <summary>
		/// Fired when a person has been added, to recommend what to add next for the current person.
		/// </summary>
		public EventHandler<NextFamilyMemberEventArgs> RecommendNextFamilyMemberEvent { get; set; }

		/// <summary>
		/// The relation of the person to add; it also sets the gender that relation implies (a
		/// spouse gets the other gender than the current person's).
		/// </summary>
		public FamilyMemberComboBoxValue FamilyMemberToAdd
		{
			get { return _familyMemberToAdd; }
			set
			{
				_familyMemberToAdd = value;
				switch (value)
				{
					case FamilyMemberComboBoxValue.Father:
					case FamilyMemberComboBoxValue.Brother:
					case FamilyMemberComboBoxValue.Son:
						MaleRadioButton.IsChecked = true;
						break;
					case FamilyMemberComboBoxValue.Mother:
					case FamilyMemberComboBoxValue.Sister:
					case FamilyMemberComboBoxValue.Daughter:
						FemaleRadioButton.IsChecked = true;
						break;
					case FamilyMemberComboBoxValue.Spouse:
						if (Data.Instance.People.Current.Biology.Gender == Gender.Male)
							FemaleRadioButton.IsChecked = true;
						else
							MaleRadioButton.IsChecked = true;
						break;
				}
			}
		}

		public DetailsAdd()
		{
			InitializeComponent();
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
				NamesInputTextBox.Focus();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			NamesInputTextBox.Clear();
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			var family = Data.Instance.People;
			var current = family.Current;
			var person = new Person(NamesInputTextBox.Text, SurnameInputTextBox.Text, FemaleRadioButton.IsChecked == true ? Gender.Female : Gender.Male);
			var next = FamilyMemberToAdd;

			switch (FamilyMemberToAdd)
			{
				case FamilyMemberComboBoxValue.Father:
				case FamilyMemberComboBoxValue.Mother:
					RelationshipHelper.AddExistingParent(family, current, person, (ParentChildModifier)ChildParentListbox.SelectedItem);
					next = current.Parents.Count >= 2 ? FamilyMemberComboBoxValue.Spouse
						: FamilyMemberToAdd == FamilyMemberComboBoxValue.Father ? FamilyMemberComboBoxValue.Mother : FamilyMemberComboBoxValue.Father;
					break;
				case FamilyMemberComboBoxValue.Brother:
				case FamilyMemberComboBoxValue.Sister:
					// A new brother or sister shares the person's natural parents.
					foreach (Person parent in current.NaturalParents)
						RelationshipHelper.AddExistingChild(family, parent, person, ParentChildModifier.Natural);
					RelationshipHelper.AddExistingSibling(family, current, person);
					break;
				case FamilyMemberComboBoxValue.Son:
				case FamilyMemberComboBoxValue.Daughter:
					RelationshipHelper.AddExistingChild(family, current, person, (ParentChildModifier)ParentChildListbox.SelectedItem);
					// With a single spouse, the child is that spouse's child too.
					if (current.Spouses.Count == 1)
						RelationshipHelper.AddExistingChild(family, current.Spouses[0], person, (ParentChildModifier)ParentChildListbox.SelectedItem);
					break;
				case FamilyMemberComboBoxValue.Spouse:
					RelationshipHelper.AddExistingSpouse(family, current, person, (SpouseModifier)SpouseStatusListbox.SelectedItem);
					next = FamilyMemberComboBoxValue.Son;
					break;
				default:
					family.Add(person);
					break;
			}

			NamesInputTextBox.Clear();
			if (RecommendNextFamilyMemberEvent != null)
				RecommendNextFamilyMemberEvent(this, new NextFamilyMemberEventArgs { FamilyMember = next });

			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
			family.OnContentChanged(person);
			family.RebuildTrees();
		}
	}
}

/*
 * Lets the user link a person already in the shared people collection to the current person as
 * parent, child, sibling or spouse. The list box shows a filtered view of that collection. The
 * relationship combo box and the filter text both update the filter settings, and their changes
 * reach a delayed refresh that also blocks adding until it runs. Showing the panel or changing the
 * current person clears the text and uses a longer delay. Adding writes the relationship, raises a
 * follow-up recommendation and rebuilds the trees.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
	public sealed partial class DetailsAddExisting : UserControl
	{
		/// <summary>
		/// Short refresh delay used while typing or changing the relationship choice; after a
		/// visibility or current-person change, 450 ms is used instead.
		/// </summary>
		private readonly TimeSpan _delay = TimeSpan.FromMilliseconds(35.0);
		private readonly ExistingFilter _filter = new ExistingFilter();

		/// <summary>
		/// Created on the first deferral and reused for every later one.
		/// </summary>
		private DeferredAction _deferredAction;
		private ListCollectionView _collection;
		/// <summary>
		/// Set by visibility and current-person changes and reset by the next deferral, so only
		/// that one deferral gets the 450 ms delay.
		/// </summary>
		private bool _useLargeDelay;
		/// <summary>
		/// False between a deferral and its refresh, so a click made against a list that is about
		/// to change is ignored.
		/// </summary>
		private bool _canAdd = true;

		/// <summary>
		/// The RecommendNextFamilyMemberEvent handler is fired when the control concludes and is designed
		/// to recommend the user add a new relationship for the current datum. The event fires for 
		/// multiple add scenarios and is object agnostic as a result (i.e. the person receiving the 
		/// recommendation may not be the current datum).
		/// </summary>
		public EventHandler<NextFamilyMemberEventArgs> RecommendNextFamilyMemberEvent { get; set; }

		public DetailsAddExisting()
		{
			InitializeComponent();
			Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
			// The list box gets its own view over the people collection, and the filter callback
			// below is attached to it.
			ExistingPeopleListBox.ItemsSource = new ListCollectionView(Data.Instance.People);
			_collection = CollectionViewSource.GetDefaultView(ExistingPeopleListBox.ItemsSource) as ListCollectionView;
			_collection.Filter = _filter.FilterCallback;
			_collection.Refresh();
			ExistingFamilyMemberComboBox.SelectedIndex = 0;
		}

		#region Event Handlers

		/// <summary>
		/// Runs on hiding as well as showing, so the text is cleared and a refresh is scheduled
		/// either way.
		/// </summary>
		void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			_useLargeDelay = true;
			ClearFilter();

			if (IsVisible)
				AddExistingButton.Focus();
		}

		private void PeopleOnCurrentChanged(object sender, EventArgs e)
		{
			// While hidden, current-person changes are skipped; the visibility handler clears the
			// filter once the panel is shown again.
			if (!IsVisible)
				return;

			_useLargeDelay = true;
			ClearFilter();
		}

		private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (e != null)
				DeferUpdateFilter();
		}

		private void ExistingFamilyMemberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// All relationship flags are reset first, so only the chosen case's flags stay set.
			// For example, Mother leaves Gender Female and FilterParents true, with the other
			// flags false.
			_filter.AnyGender = false;
			_filter.FilterParents = false;
			_filter.FilterChildren = false;
			_filter.FilterSiblings = false;
			_filter.FilterSpouses = false;

			if (ExistingFamilyMemberComboBox.SelectedIndex != -1)
			{
				switch ((ExistingFamilyMemberComboBoxValue) ExistingFamilyMemberComboBox.SelectedValue)
				{
					case ExistingFamilyMemberComboBoxValue.Brother:
						_filter.Gender = Gender.Male;
						_filter.FilterSiblings = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Daughter:
						_filter.Gender = Gender.Female;
						_filter.FilterChildren = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Father:
						_filter.Gender = Gender.Male;
						_filter.FilterParents = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Mother:
						_filter.Gender = Gender.Female;
						_filter.FilterParents = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Sister:
						_filter.Gender = Gender.Female;
						_filter.FilterSiblings = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Son:
						_filter.Gender = Gender.Male;
						_filter.FilterChildren = true;
						break;
					case ExistingFamilyMemberComboBoxValue.Spouse:
						_filter.AnyGender = true;
						_filter.FilterSpouses = true;
						break;
				}
			}

            DeferUpdateFilter();
		}

		private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
		}

		private void AddExistingButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Adding is refused while a filter refresh is pending.
			if (ExistingFamilyMemberComboBox.SelectedItem == null || !_canAdd)
				return;

			// 
			// 1. Get our base people
			// 
			var existingPerson = (Person) ExistingPeopleListBox.SelectedItem;
			var baseDatum = Data.Instance.People.Current;

			// A person cannot be related to themselves.
			if (existingPerson == baseDatum || existingPerson == null)
				return;

			switch ((ExistingFamilyMemberComboBoxValue) ExistingFamilyMemberComboBox.SelectedValue)
			{
				// 
				// 2. Add the correct relationships
				// 
				case ExistingFamilyMemberComboBoxValue.Brother:
				{
					RelationshipHelper.AddExistingSibling(Data.Instance.People, baseDatum, existingPerson);
					break;
				}
				case ExistingFamilyMemberComboBoxValue.Daughter:
				{
					RelationshipHelper.AddExistingChild(Data.Instance.People, baseDatum, existingPerson, ParentChildModifier.Natural);
					break;
				}
				case ExistingFamilyMemberComboBoxValue.Father:
				{
					RelationshipHelper.AddExistingParent(Data.Instance.People, baseDatum, existingPerson, ParentChildModifier.Natural);
					break;
				}
				// Mother and Father both go through AddExistingParent; the gender only narrows the
				// list through the filter.
				case ExistingFamilyMemberComboBoxValue.Mother:
				{
					RelationshipHelper.AddExistingParent(Data.Instance.People, baseDatum, existingPerson, ParentChildModifier.Natural);
					break;
				}
				case ExistingFamilyMemberComboBoxValue.Sister:
				{
					RelationshipHelper.AddExistingSibling(Data.Instance.People, baseDatum, existingPerson);
					break;
				}
				case ExistingFamilyMemberComboBoxValue.Son:
				{
					RelationshipHelper.AddExistingChild(Data.Instance.People, baseDatum, existingPerson, ParentChildModifier.Natural);
					break;
				}
				case ExistingFamilyMemberComboBoxValue.Spouse:
				{
					RelationshipHelper.AddExistingSpouse(Data.Instance.People, baseDatum, existingPerson, SpouseModifier.Current);
					break;
				}
			}

			// 
			// 3.  Recommend the next best options for this datum
			// 
			OnRecommendNextFamilyMember(FamilyMemberComboBoxValue.Father);

			// 
			// 4.  Return to the main view and refresh the trees
			// 
			DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
			// The content change is reported for the added person before the trees are rebuilt
			// from the new relationships.
			Data.Instance.People.OnContentChanged(existingPerson);
			Data.Instance.People.RebuildTrees();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Nothing is raised when no handler is assigned.
		/// </summary>
		private void OnRecommendNextFamilyMember(FamilyMemberComboBoxValue value)
		{
			if (RecommendNextFamilyMemberEvent != null)
				RecommendNextFamilyMemberEvent(this, new NextFamilyMemberEventArgs {FamilyMember = value});
		}

		private void UpdateFilter()
		{
			// Guards the filter step for when the list box or its source is not yet set.
			if (ExistingPeopleListBox != null && ExistingPeopleListBox.ItemsSource != null)
			{
				_filter.Parse(FilterTextBox.Text);
				_collection.Refresh();
			}

		    // Re-enables adding once the list reflects the current filter.
		    _canAdd = true;

			// Scrolls back to the top so the first match after filtering is visible.
			if (ExistingPeopleListBox.HasItems)
				ExistingPeopleListBox.ScrollIntoView(ExistingPeopleListBox.Items[0]);
		}

		private void ClearFilter()
		{
			// Clearing non-empty text raises TextChanged, which defers the update; when the text
			// is already blank, the update is deferred directly, so a refresh is scheduled on both
			// paths.
			if (!string.IsNullOrWhiteSpace(FilterTextBox.Text))
				FilterTextBox.Text = string.Empty;
			else
				DeferUpdateFilter();
		}

		private void DeferUpdateFilter()
		{
			_canAdd = false;
			// Drops the selection so a person hidden by the coming refresh cannot be added.
			ExistingPeopleListBox.SelectedItem = null;

			// The deferred action is created before the text box check below, so it exists even
			// when that check returns early.
			if (_deferredAction == null)
				_deferredAction = DeferredAction.Create(UpdateFilter);

			if (FilterTextBox == null)
				return;

			if (_useLargeDelay)
				_deferredAction.Defer(TimeSpan.FromMilliseconds(450.0));
			else
				_deferredAction.Defer(_delay);

			_useLargeDelay = false;
		}
		#endregion
	}
}

/*
 * Code-behind for the names editor of the current person in Data.Instance.People. It can add a
 * placeholder name, delete the selected name, and move the primary flag to the selected name. The
 * combo box selection is the name each button acts on. Done switches DetailsViewManager back to
 * the Normal view and raises the people's content-changed notification.
 */
namespace Telvozo.MyFamilyTree
{
    public sealed partial class DetailsNames
    {
        public DetailsNames() : base()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // This runs on every visibility change, including when the control is hidden, so focus
            // is only taken while the Names view is current.
            if (DetailsViewManager.Instance.CurrentView == DetailsViewManager.DetailsView.Names)
            {
                NamesEditTextBox.Focus();
            }
        }

        private void DoneEditButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Edit is answered by this view itself, so Done returns to the details list.
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
            Data.Instance.People.OnContentChanged();
        }

        private void SetPrimaryButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Name name = NameComboBox.SelectedItem as Name;
            if (name == null)
            {
                return;
            }

            // The old primary is cleared before the new one is set. If the selected name is
            // already primary, it ends up primary again.
            Data.Instance.People.Current.PrimaryName.IsPrimary = false;
            name.IsPrimary = true;
            // Localization.Strings.primaryName is passed as the changed property's name.
            Data.Instance.People.Current.OnPropertyChanged(Localization.Strings.primaryName);
        }

        private void AddName_ButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The new name gets the localized Unknown text and is selected at once, so it is ready
            // to edit.
            Name name = new Name() { Names = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown };
            Data.Instance.People.Current.Names.Names.Add(name);
            NameComboBox.SelectedItem = name;
        }

        private void DeleteName_ButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (NameComboBox.SelectedItem is Name name)
            {
                // Deleting the last name first adds a primary Unknown placeholder, so the list is
                // never left empty. For example, 1 name becomes 2 after the add, then 1 again
                // after the remove.
                if (Data.Instance.People.Current.Names.Names.Count == 1)
                {
                    Data.Instance.People.Current.Names.Names.Add(new Name() { Names = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Unknown, IsPrimary = true });
                }

                Data.Instance.People.Current.Names.Names.Remove(name);
                // The selection moves to whatever PrimaryName now returns.
                NameComboBox.SelectedItem = Data.Instance.People.Current.PrimaryName;
            }
        }
    }
}

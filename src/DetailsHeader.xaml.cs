/*
 * Keeps a back-and-forward history of viewed people for the details header, and deletes the
 * current person after the user confirms. Two id lists act as stacks, with the newest entry at
 * index 0. Selecting a person any other way pushes its id onto the back list and clears the
 * forward list, while the Next and Previous handlers move ids between the lists and set the
 * current person themselves. Loading a new family clears both lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for DetailsHeader.xaml
    /// </summary>
    public sealed partial class DetailsHeader : UserControl
    {
        /// <summary>
        /// Back history, newest first; after a recorded change, index 0 holds the current person's
        /// id.
        /// </summary>
        private readonly List<string> previousPeople;
        private readonly List<string> nextPeople;
        /// <summary>
        /// While false, the change handler ignores changes, so the buttons' own moves are not
        /// recorded as new selections.
        /// </summary>
        private bool canAdd;

        public DetailsHeader()
        { 
            previousPeople = new List<string>();
            nextPeople = new List<string>();
            canAdd = true;
            InitializeComponent();
            Data.Instance.People.CurrentChanged += PeopleOnCurrentChanged;
            Data.Instance.Family.NewFamilyLoaded += OnNewFamilyLoaded;
        }

        private void OnNewFamilyLoaded(object sender, System.EventArgs e)
        {
            nextPeople.Clear();
            previousPeople.Clear();
            // Seeds the back list with the person who is current after loading, so Previous has a
            // starting point.
            if (canAdd && Data.Instance.People.Current != null)
            {
                previousPeople.Insert(0, Data.Instance.People.Current.Id);
            }
        }

        private void PeopleOnCurrentChanged(object sender, System.EventArgs e)
        {
            if (canAdd && Data.Instance.People.Current != null)
            {
                // A fresh selection discards the forward history.
                nextPeople.Clear();
                // The id is pushed only when it is not already on top, so reselecting the same
                // person adds no duplicate.
                if (previousPeople.Count() == 0)
                {
                    previousPeople.Insert(0, Data.Instance.People.Current.Id);
                }
                else if (previousPeople[0] != Data.Instance.People.Current.Id)
                {
                    previousPeople.Insert(0, Data.Instance.People.Current.Id);
                }
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            canAdd = false;
            // Example: after viewing A, B, C and pressing Previous twice, back is [A], forward is
            // [B, C] and A is current; Next then leaves back unchanged and makes B current, with B
            // still at forward index 0.
            if (nextPeople.Count() > 0)
            {
                if ((previousPeople.Count() == 0) ||
                    (previousPeople[0] != Data.Instance.People.Current.Id))
                {
                    previousPeople.Insert(0, Data.Instance.People.Current.Id);
                }
                // On a second Next, B is pushed onto back and taken off forward here, giving back
                // [B, A] and forward [C].
                nextPeople.Remove(Data.Instance.People.Current.Id);
                if (nextPeople.Count() > 0)
                {
                    var nextPerson = Data.Instance.People.Find(nextPeople[0]);
                    if (nextPerson != null)
                    {
                        Data.Instance.People.Current = nextPerson;
                    }
                    else
                    {
                        // An id whose person is not found is dropped without moving, so the next
                        // press tries the following entry.
                        nextPeople.Remove(nextPeople[0]);
                    }
                }
            }
            canAdd = true;
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            canAdd = false;
            // At least two entries are needed because index 0 is the person being left; that id
            // moves to the forward list and the new index 0 becomes current.
            if (previousPeople.Count() > 1)
            {
                previousPeople.Remove(Data.Instance.People.Current.Id);
                if ((nextPeople.Count() == 0) ||
                    (nextPeople[0] != Data.Instance.People.Current.Id))
                {
                    nextPeople.Insert(0, Data.Instance.People.Current.Id);
                }
                if (previousPeople.Count() > 0)
                {
                    var previousPerson = Data.Instance.People.Find(previousPeople[0]);
                    if (previousPerson != null)
                    {
                        Data.Instance.People.Current = previousPerson;
                    }
                    else
                    {
                        // An unresolvable id is dropped without moving, as in Next_Click.
                        previousPeople.Remove(previousPeople[0]);
                    }
                }
            }
            canAdd = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.WPFMessageBox.Show(
                Telvozo.MyFamilyTreeLocalization.Properties.Resources.PersonDetails_ConfirmDeletePerson,
                Telvozo.MyFamilyTreeLocalization.Properties.Resources.PersonDetails_Person,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                // Only the first occurrence of the id in each list is removed.
                if (previousPeople.Contains(Data.Instance.People.Current.Id))
                {
                    previousPeople.Remove(Data.Instance.People.Current.Id);
                }
                if (nextPeople.Contains(Data.Instance.People.Current.Id))
                {
                    nextPeople.Remove(Data.Instance.People.Current.Id);
                }
                Data.Instance.People.DeleteCurrentPerson();
            }
        }
    }
}

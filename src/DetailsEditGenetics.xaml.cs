using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Net.Mail;
using Microsoft.Win32;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for DetailsEditGenetics.xaml
    /// </summary>
    public sealed partial class DetailsEditGenetics : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DetailsEditGenetics()
        {
            // Loads the markup and connects DoneEditButton's Click to DoneEditButton_Click. It
            // must run before the control is shown; without it the button is never created and
            // editing could not be ended from this view.
            InitializeComponent();
        }

        #endregion
        
        #region Done Edit Button

        /// <summary>
        /// Event handler for Done Edit
        /// </summary>
        private void DoneEditButton_Click(object sender, RoutedEventArgs e)
        {
            // Go back to the details view; the edits mark the family as changed, as Done of the
            // names view does.
            DetailsViewManager.Instance.CurrentView = DetailsViewManager.DetailsView.Normal;
            Data.Instance.People.OnContentChanged();
        }

        #endregion

    }
}

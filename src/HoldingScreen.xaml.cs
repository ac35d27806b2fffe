/*
 * Builds a holding screen whose status line shows a localized message for the application action
 * current when the control is created.
 */
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization.Properties;

namespace Telvozo.MyFamilyTree {
    /// <summary>
    /// Interaction logic for HoldingScreen.xaml
    /// </summary>
    public partial class HoldingScreen : UserControl {
        public HoldingScreen() {
            string text = string.Empty;

            // The action is read only once, here, so the message stays the same if CurrentAction
            // changes while the screen is shown.
            switch (ApplicationViewManager.Instance.CurrentAction) {
                case ApplicationViewManager.ApplicationAction.Loading:
                    text = Telvozo.MyFamilyTreeLocalization.Properties.Resources.LoadingStatus;
                    break;
                // Importing, and any action not listed below, shows the same loading message as
                // Loading.
                case ApplicationViewManager.ApplicationAction.Importing:
                default:
                    text = Telvozo.MyFamilyTreeLocalization.Properties.Resources.LoadingStatus;
                    break;
                case ApplicationViewManager.ApplicationAction.Saving:
                    text = Telvozo.MyFamilyTreeLocalization.Properties.Resources.SavingStatus;
                    break;
                case ApplicationViewManager.ApplicationAction.Exporting:
                    text = Telvozo.MyFamilyTreeLocalization.Properties.Resources.ExportingStatus;
                    break;
                case ApplicationViewManager.ApplicationAction.Merging:
                    text = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergingStatus;
                    break;
            }

            // Status exists only after InitializeComponent builds the XAML tree, so the text is
            // assigned after this call.
            InitializeComponent();
            Status.Text = text;
        }
    }
}

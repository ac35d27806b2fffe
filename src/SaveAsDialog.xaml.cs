/*
 * Gathers the save-as choices from the dialog's controls, packs them into a SaveAsOptions value
 * and passes that to FileManager.SaveFamilyAs. The Save and Cancel handlers both switch back to
 * the diagram view and then call Reset, so each later use of the dialog starts from all people, no
 * privacy and zero ancestors and descendants. Changing either count selects the "current person
 * with" option.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for SaveAsDialog.xaml
    /// </summary>
    public sealed partial class SaveAsDialog : UserControl
    {
        /// <summary>
        /// None is what Options returns when no option button is checked; SaveFamilyAs then saves
        /// nothing.
        /// </summary>
        public enum SaveAsType
        {
            None,
            AllPeople,
            CurrentPerson,
            CurrentPersonAndImmediateRelatives,
            CurrentPersonWith
        }
        public struct SaveAsOptions
        {
            public SaveAsType SaveOption { get; set; }
            public bool Privacy { get; set; }
            public int Ancestors { get; set; }
            public int Descendants { get; set; }
        }
        public SaveAsDialog()
        {
            // Reset comes after InitializeComponent because it sets the named controls that
            // InitializeComponent creates.
            PrepareDialog(this);
            InitializeComponent();
            Reset();
        }
        /// <summary>
        /// Buttons are tested in declaration order and the first checked one wins.
        /// </summary>
        SaveAsType Options
        {
            get
            {
                if (OptionAllPeople.IsChecked == true)
                {
                    return SaveAsType.AllPeople;
                }
                if (OptionCurrentPerson.IsChecked == true)
                {
                    return SaveAsType.CurrentPerson;
                }
                if (OptionCurrentPersonAndImmediateRelatives.IsChecked == true)
                {
                    return SaveAsType.CurrentPersonAndImmediateRelatives;
                }
                if (OptionCurrentPersonWith.IsChecked == true)
                {
                    return SaveAsType.CurrentPersonWith;
                }
                return SaveAsType.None;
            }
        }
        int Ancestors
        {
            get
            {
                // Convert.ToInt32 turns a null Value into 0.
                return Convert.ToInt32(AncestorsNumericUpDown.Value, CultureInfo.CurrentCulture);
            }
        }
        int Descendants
        {
            get
            {
                return Convert.ToInt32(DescendantsNumericUpDown.Value, CultureInfo.CurrentCulture);
            }
        }
        bool Privacy
        {
            get
            {
                // IsChecked is nullable, so an indeterminate null counts as not private.
                if (PrivacySave.IsChecked != null)
                    return (bool)PrivacySave.IsChecked;
                return false;
            }
        }
        void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The view switches before saving, and unlike Cancel this handler leaves CurrentAction
            // unchanged.
            ApplicationViewManager.Instance.ShowDiagramView();
            SaveFamilyAs();
            Reset();
        }
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.ShowDiagramView();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            Reset();
        }
        /// <summary>
        /// Editing a count implies a limited save, so the matching option is checked for the user.
        /// </summary>
        void AncestorsNumericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            OptionCurrentPersonWith.IsChecked = true;
        }
        void DescendantsNumericUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            OptionCurrentPersonWith.IsChecked = true;
        }
        void SaveFamilyAs()
        {
            SaveAsOptions options = new SaveAsOptions();
            options.SaveOption = Options;
            options.Privacy = Privacy;
            options.Ancestors = Ancestors;
            options.Descendants = Descendants;
            // Every field is read before this check, including the counts that only matter for
            // CurrentPersonWith.
            if (options.SaveOption == SaveAsType.None)
                return;
            FileManager.SaveFamilyAs(options);
        }
        void Reset()
        {
            DescendantsNumericUpDown.Value = 0;
            AncestorsNumericUpDown.Value = 0;
            PrivacySave.IsChecked = false;
            // This is set after the counts because their ValueChanged handlers check
            // OptionCurrentPersonWith, so this line decides the final selection.
            OptionAllPeople.IsChecked = true;
        }
    }
}

using System;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A dialog box that allows the user to calculate the Soundex for a surname.
    /// </summary>
    public sealed partial class SoundexCalculatorDialog : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundexCalculatorDialog"/> class.
        /// </summary>
        public SoundexCalculatorDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the CalculateButton control.
        /// </summary>
        private void CalculateButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CalculateSoundex();
        }

        /// <summary>
        /// Handles the Click event of the CancelButton control.
        /// </summary>
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing both boxes here means the dialog opens empty the next time it is shown.
            Reset();
            ApplicationViewManager.Instance.ShowDiagramView();
            // The action is reset after switching views so the main window no longer treats the
            // calculator as in progress.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Resets the dialog prior to opening.
        /// </summary>
        private void Reset()
        {
            this.SurnameTextBox.Clear();
            this.ResultTextBox.Clear();
        }

        /// <summary>
        /// Calculates Soundex codes from an input surname.
        /// </summary>
        private void CalculateSoundex()
        {
            // The result is cleared first so a stale code never stays visible when the input is
            // empty or no method is selected.
            this.ResultTextBox.Clear();

            // An empty or null surname leaves the result box blank, since it was cleared above.
            if (string.IsNullOrEmpty(this.SurnameTextBox.Text))
                return;

            // Choose Soundex or Double Metaphone.
            if (this.soundChoice.SelectedIndex == 1)
            {
                // http://en.wikipedia.org/wiki/Double_Metaphone
                // http://aspell.net/metaphone/dmetaph.cpp
                var soundex = new DoubleMetaphone();
                // ComputeKeys must run before PrimaryKey and AlternateKey are read; the two keys
                // are shown together separated by a macron.
                soundex.ComputeKeys(this.SurnameTextBox.Text);

                // Show both the primary and the alternate key.
                this.ResultTextBox.Text = soundex.PrimaryKey + " " + "\u00AF" + " " + soundex.AlternateKey;
            }
            else if (this.soundChoice.SelectedIndex == 0)
            {
                // http://en.wikipedia.org/wiki/Soundex
                this.ResultTextBox.Text = Soundex.GenerateSoundex(this.SurnameTextBox.Text);
            }
        }

        #endregion
    }
}

namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for DateCalculatorDialog.xaml.
    /// </summary>
    public sealed partial class DateCalculatorDialog : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateCalculatorDialog" /> class.
        /// </summary>
        public DateCalculatorDialog()
        {
            this.InitializeComponent();
            // The number boxes start at 0, as after Close.
            this.Reset();
        }

        /// <summary>
        /// Durations the date picker_ selected date changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}" /> instance containing the event data.</param>
        private void DurationDatePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.CalculateDuration();
        }

        /// <summary>
        /// Adds the subtract_ selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void AddSubtractComboBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.CalculateAddSubtract();
        }

        /// <summary>
        /// Day of week date picker value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}" /> instance containing the event data.</param>
        private void DayDatePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.CalculateDayOfWeek();
        }

        /// <summary>
        /// Adds the subtract_ value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}"/> instance containing the event data.</param>
        private void AddSubtract_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.CalculateAddSubtract();
        }

        /// <summary>
        /// Cancels the button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The 
        /// <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Fields are cleared before the view is switched, so the panel opens empty the next
            // time it is shown.
            this.Reset();
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        private void Reset()
        {
            DayResult.Text = string.Empty;

            BirthDatePicker.Value = null;
            DeathDatePicker.Value = null;
            DurationResult.Text = string.Empty;

            AddSubtractDate.Value = null;
            AddSubtractResult.Text = string.Empty;
            DayDatePicker.Value = null;

            // Resetting the boxes to 0 rather than null keeps the parse in the add/subtract
            // calculation working when a date is picked next.
            YearsBox.Value = 0;
            MonthsBox.Value = 0;
            DaysBox.Value = 0;
        }

        /// <summary>
        /// Calculates the add subtract.
        /// </summary>
        private void CalculateAddSubtract()
        {
            // With no date or DateTime.MinValue selected, nothing is computed and the old result
            // text is left unchanged.
            if (!this.AddSubtractDate.Value.HasValue || this.AddSubtractDate.Value == DateTime.MinValue)
            {
                return;
            }

            DateTime calculatedDate = new DateTime(this.AddSubtractDate.Value.Value.Ticks);

            // Checked means add and unchecked or indeterminate means subtract, so a freshly shown
            // panel subtracts.
            var addSubtractMonths = this.AddSubractToggleButton.IsChecked.HasValue && this.AddSubractToggleButton.IsChecked.Value;

            var sign = addSubtractMonths ? 1 : -1;

            var number = this.DaysBox.Value;

            int days;
            // Each box value is parsed from its string form, so a box cleared to null gives an
            // empty string, fails the parse, and leaves the previous result on screen.
            if (!int.TryParse(number.ToString(), out days))
            {
                return;
            }

            var years = this.YearsBox.Value;

            var months = this.MonthsBox.Value;

            int intYears;
            if (!int.TryParse(years.ToString(), out intYears))
            {
                return;
            }

            int intMonths;
            if (!int.TryParse(months.ToString(), out intMonths))
            {
                return;
            }

            // Results before year 1 or after year 9999 make AddDays, AddMonths or AddYears throw,
            // so the exception is logged and the previous result stays shown.
            try
            {
                // Days are applied first, then months, then years, so the order changes the result
                // near month ends. Starting from 31 January with 1 day and 1 month added, this
                // gives 1 March; adding the month first would give 28 or 29 February plus 1 day.
                calculatedDate = calculatedDate.AddDays(days * sign);

                calculatedDate = calculatedDate.AddMonths(intMonths * sign);
                calculatedDate = calculatedDate.AddYears(intYears * sign);

                this.AddSubtractResult.Text = calculatedDate.ToShortDateString();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Calculates the duration from the start to end date.
        /// </summary>
        private void CalculateDuration()
        {
            // If either date is missing, the previous duration text stays shown until the Close
            // button clears it.
            if (!this.BirthDatePicker.Value.HasValue)
            {
                return;
            }

            if (!this.DeathDatePicker.Value.HasValue)
            {
                return;
            }

            DateDifference dateDifference = new DateDifference(this.BirthDatePicker.Value.Value, this.DeathDatePicker.Value.Value);

            // The unit labels reuse the dialog captions in lower case, so "2 years, 3 months, 4
            // days" follows the current resource language.
            this.DurationResult.Text = string.Format("{0} {1}, {2} {3}, {4} {5}", dateDifference.Years, MyFamilyTreeLocalization.Properties.Resources.DateCalculatorDialog_Years.ToLowerInvariant(), dateDifference.Months, MyFamilyTreeLocalization.Properties.Resources.DateCalculatorDialog_Months.ToLowerInvariant(), dateDifference.Days, MyFamilyTreeLocalization.Properties.Resources.DateCalculatorDialog_Days.ToLowerInvariant());
        }

        /// <summary>
        /// Calculates the day of week.
        /// </summary>
        private void CalculateDayOfWeek()
        {
            if (this.DayDatePicker.Value.HasValue)
            {
                // This uses a fixed weekday, month, day, year pattern, and only the day and month
                // names follow the UI culture.
                this.DayResult.Text = this.DayDatePicker.Value.Value.ToString("dddd, MMMM d, yyyy", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
            }
            else
            {
                this.DayResult.Text = string.Empty;
            }
        }
    }
}

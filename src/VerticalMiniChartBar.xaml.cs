using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for VerticalMiniChartBar.xaml
    /// </summary>
    public sealed partial class VerticalMiniChartBar : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VerticalMiniChartBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates <see cref="VerticalMiniChartBar"/> to sync it with other bars.
        /// </summary>
        /// <param name="value">Bar value.</param>
        /// <param name="total">Highest bar value.</param>
        /// <param name="maximum">Maximum value for pie charts.</param>
        /// <param name="label">Left label description.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateBar(double value, double total, double maximum, string label)
        {
            double percentage;
            double ratio;
            // A zero value, total or maximum would give a zero or undefined ratio, so the bar is
            // kept at its 1-pixel minimum and the tooltip shows zeros.
            if (value == 0 || total == 0 || maximum == 0)
            {
                // In this branch the left label is set too, so it never keeps text from before.
                Total.Text = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                TextLeft.Text = label;

                Bar.Height = 1;

                Bar.ToolTip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: {1}", 0, 0);
            }
            else
            {
                // Percentage is relative to the total, while height is relative to the maximum.
                percentage = value * 100.0 / total;
                ratio = value / maximum;

                Total.Text = value.ToString(System.Globalization.CultureInfo.CurrentCulture);
                TextLeft.Text = label;

                // Height ranges from 2 to 76 pixels when value does not exceed maximum; value 30
                // with maximum 60 gives 0.5 × 74 + 2 = 39.
                Bar.Height = ratio * 74.0 + 2.0;

                // Percentage is rounded to a whole number, e.g. 30 of 90 shows "30: 33".
                Bar.ToolTip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: {1}", value, Math.Round(percentage, 0));
            }
        }
    }
}

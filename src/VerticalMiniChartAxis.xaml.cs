using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for VerticalMiniChartAxis.xaml
    /// </summary>
    public sealed partial class VerticalMiniChartAxis : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VerticalMiniChartAxis()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates <see cref="VerticalMiniChartAxis"/> to sync it with other bars.
        /// </summary>
        /// <param name="total">Highest bar value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAxis(double total)
        {
            // Shows the highest bar value so the axis label matches the scale the bars are drawn
            // against.
            Total.Text = total.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}

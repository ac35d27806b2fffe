/*
 * Draws one bar of a small chart: a bar element is widened in proportion to a value's share of a
 * total, with a label on the left and a percentage with the raw value on the right. Each overload
 * sets one extra thing (bar brush, label width or a logo icon) and then hands off, directly or
 * through another overload, to the four-argument UpdateBar, which does all sizing and text. The
 * order of the right-hand text follows the current UI flow direction.
 */
namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Effects;
    using Telvozo.MyFamilyTreeLocalization;

    #endregion

    #region Class definition

    public sealed partial class MiniChartBar : UserControl
    {

        #region Constructors

        public MiniChartBar()
        {
            InitializeComponent();
        }

        #endregion


        #region Public methods

        public void UpdateBar(double value, double total, double scaleFactor, string label)
        {
            double percentage;
            // Both texts are made visible first so a label collapsed by an earlier call shows
            // again.
            TextLeft.Visibility = Visibility.Visible;
            TextRight.Visibility = Visibility.Visible;
            TextLeft.Text = label;
            // A zero value or zero total skips the division and shows a 1-wide bar with 0%.
            if (value != 0 && total != 0)
            {
                percentage = (value * 100) / total;
                // Example: value 25, total 200 gives 12.5 percent; with scaleFactor 2 the width is
                // 2 * 12.5 + 2 = 27, and the text rounds to "13% (25)".
                Bar.Width = (scaleFactor * percentage) + 2;
                // In right-to-left layouts the raw value in parentheses comes before the
                // percentage.
                TextRight.Text = LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft ? string.Format(CultureInfo.CurrentCulture, "({0}) {1}%", value, Math.Round(percentage, 0, MidpointRounding.AwayFromZero)) : string.Format(CultureInfo.CurrentCulture, "{1}% ({0})", value, Math.Round(percentage, 0, MidpointRounding.AwayFromZero));
            }
            else
            {
                Bar.Width = 1;
                TextRight.Text = LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft ? string.Format(CultureInfo.CurrentCulture, "({0}) {1}%", value, 0) : string.Format(CultureInfo.CurrentCulture, "{1}% ({0})", value, 0);
            }
            if (string.IsNullOrWhiteSpace(label))
            {
                TextLeft.Visibility = Visibility.Collapsed;
            }
            Bar.ToolTip = value.ToString(CultureInfo.CurrentCulture);
        }

        public void UpdateBar(double value, double total, double scaleFactor, string label, Brush color)
        {
            Bar.Background = color;
            UpdateBar(value, total, scaleFactor, label);
        }

        public void UpdateBar(double value, double total, double scaleFactor, string label, double labelWidth)
        {
            // The text gets 5 less than the given label width.
            TextLeft.Width = labelWidth - 5;
            UpdateBar(value, total, scaleFactor, label);
        }

        public void UpdateBar(double value, double total, double scaleFactor, string label, Brush color, double labelWidth)
        {
            TextLeft.Width = labelWidth - 5;
            UpdateBar(value, total, scaleFactor, label, color);
        }

        public void UpdateBar(double value, double total, double scaleFactor, string label, string imageName)
        {
            // The label becomes the icon's tooltip, and an empty label is passed on so the left
            // text collapses.
            Uri uri = new Uri("/MyFamilyTree;component/Images/Logos/" + imageName, UriKind.RelativeOrAbsolute);
            BarIcon.Source = BitmapFrame.Create(uri);
            BarIcon.ToolTip = label;
            UpdateBar(value, total, scaleFactor, string.Empty);
        }
        #endregion
    }
    #endregion


}

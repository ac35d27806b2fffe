/*
 * Builds the text blocks shown in the family statistics panels: a list of names with their counts,
 * where font size scales against the first entry, and a three-line summary of a person. Both panel
 * builders clear the target StackPanel first, so a repeated call replaces its content instead of
 * appending to it. The person lines come from a shared factory that uses black text while printing
 * and the theme brush otherwise.
 */
namespace Telvozo.MyFamilyTree {
    #region

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Printing;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using Telvozo.MyFamilyTreeLocalization;

    #endregion

    /// <summary>
    /// Interaction logic for FamilyStatisticsView.xaml
    /// </summary>
    public sealed partial class FamilyStatisticsView : UserControl {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateNamesCountPanel(StackPanel stackPanel, IEnumerable<NameCount> nameCounts) {
            int i = 0;
            int maxCount = 0;

            stackPanel.Children.Clear();
            TextBlock tb;

            foreach (NameCount nameCount in nameCounts) {
                Int32 nameCountCount = nameCount.Count;

                // The first item's count becomes the size reference, so sizes are relative to
                // whatever comes first in the sequence.
                if (maxCount == 0) {
                    maxCount = nameCountCount;
                }

                tb = new TextBlock();
                // For right-to-left UI the count is written before the name, so the two values
                // swap places in the format string.
                tb.Text = LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft
                    ? String.Format(CultureInfo.CurrentCulture, "{1} \u2192 {0}", nameCount.Name, nameCountCount)
                    : String.Format(CultureInfo.CurrentCulture, "{0} \u2192 {1}", nameCount.Name, nameCountCount);

                // Font size is 20 scaled by count over maxCount, with a floor of 10: with maxCount
                // 50, a count of 50 gives 20, and a count of 20 gives 8, which is raised to 10.
                tb.FontSize = Math.Max(nameCountCount * 20d / maxCount, 10d);
                tb.Foreground = (Brush)this.FindResource("AccentColorBrush");

                // Only the first two entries are bold.
                if (i == 0 || i == 1) {
                    tb.FontWeight = FontWeights.Bold;
                }

                stackPanel.Children.Add(tb);
                i++;
            }


        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PersonPanel (StackPanel stackPanel, String label1, String label2, String label3) {
            stackPanel.Children.Clear();

            // Weight 1 means bold, so the lines are bold 14, bold 12 and normal 11. Each block's
            // Language is set from the current culture so WPF renders the text for that culture.
            TextBlock boldText = CreateTextBox(14, 1);
            boldText.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            TextBlock normalText = CreateTextBox(12, 1);
            normalText.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            TextBlock normalText2 = CreateTextBox(11, 0);
            normalText2.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            boldText.Text = label1;
            normalText.Text = label2;
            normalText2.Text = label3;

            stackPanel.Children.Add(boldText);
            stackPanel.Children.Add(normalText);
            stackPanel.Children.Add(normalText2);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextBlock CreateTextBox(double fontSize, int weight) {
            TextBlock textBlock = new TextBlock();
            // The 150 width cap together with wrapping makes long labels wrap onto more lines
            // instead of widening the panel.
            textBlock.MaxWidth = 150;
            textBlock.FontSize = fontSize;
            textBlock.FontWeight = weight == 1 ? FontWeights.Bold : FontWeights.Normal;
            textBlock.TextWrapping = TextWrapping.Wrap;

            // While printing, the foreground is fixed to black and the theme resource is not
            // looked up.
            if (ApplicationViewManager.Instance.CurrentAction == ApplicationViewManager.ApplicationAction.Printing) {
                textBlock.Foreground = Brushes.Black;
                return textBlock;
            }

            textBlock.Foreground = (Brush)this.FindResource("ApplicationTextBrush");


            return textBlock;
        }
    }
}

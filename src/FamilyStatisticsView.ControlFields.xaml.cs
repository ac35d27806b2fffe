/*
 * Holds references to the named elements of a family statistics layout, grouped by tab: summary,
 * ages, births, deaths, marriages, children, names and genetics. ConnectLayout subscribes the
 * class's handlers to the control's visibility change, the print menu item, the close button and
 * the tab control, so those element fields must be assigned before it runs. Two static predicates
 * classify a person by gender and by spouse count.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A UserControl that displays the statistics of the selected family
    /// </summary>
    public sealed partial class FamilyStatisticsView
        : UserControl
    {
        /// <summary>
        /// Window chrome: CloseButton, PrintMenuItem and TabPanel are the only elements here whose
        /// events ConnectLayout subscribes to, so they must not be null when it is called.
        /// </summary>
        internal Border Test;
        internal Button CloseButton;
        internal MenuItem PrintMenuItem;
        internal TabControl TabPanel;

        /// <summary>
        /// Summary tab: one TextBlock per single figure, such as the counts of people, events and
        /// records and the lowest and highest year.
        /// </summary>
        internal Grid SummaryPanel;
        internal TextBlock People;
        internal TextBlock Males;
        internal TextBlock Females;
        internal TextBlock Marriages;
        internal TextBlock Divorces;
        internal TextBlock Relationships;
        internal TextBlock Generations;
        internal TextBlock Notes;
        internal TextBlock Photos;
        internal TextBlock Attachments;
        internal TextBlock AudioVideo;
        internal TextBlock Places;
        internal TextBlock Addresses;
        internal TextBlock Sources;
        internal TextBlock Citations;
        internal TextBlock Repositories;
        internal TextBlock MinYear;
        internal TextBlock MaxYear;
        internal TextBlock EventsRecorded;
        internal TextBlock EventsCitations;
        internal TextBlock FileProgress;

        /// <summary>
        /// Ages tab: three bar series (all people, the M set and the F set), each paired with an
        /// average TextBlock. Each series ends with a Plus-suffixed bar, and the series differ in
        /// length, with ten bars for the first and seven for each of the others.
        /// </summary>
        internal Grid AgesPanel;
        internal MiniChartBar Ages0;
        internal MiniChartBar Ages1;
        internal MiniChartBar Ages2;
        internal MiniChartBar Ages3;
        internal MiniChartBar Ages4;
        internal MiniChartBar Ages5;
        internal MiniChartBar Ages6;
        internal MiniChartBar Ages7;
        internal MiniChartBar Ages8;
        internal MiniChartBar Ages9Plus;
        internal TextBlock AgeAverage;
        internal MiniChartBar AgeM0;
        internal MiniChartBar AgeM1;
        internal MiniChartBar AgeM2;
        internal MiniChartBar AgeM3;
        internal MiniChartBar AgeM4;
        internal MiniChartBar AgeM5;
        internal MiniChartBar AgeM6Plus;
        internal TextBlock AgeMAverage;
        internal MiniChartBar AgeF0;
        internal MiniChartBar AgeF1;
        internal MiniChartBar AgeF2;
        internal MiniChartBar AgeF3;
        internal MiniChartBar AgeF4;
        internal MiniChartBar AgeF5;
        internal MiniChartBar AgeF6Plus;
        internal TextBlock AgeFAverage;
        /// <summary>
        /// Four bars for living and deceased males and females, followed by StackPanels. A
        /// StackPanel can hold several child elements, so one slot can show more than a single line
        /// of text.
        /// </summary>
        internal MiniChartBar LivingMales;
        internal MiniChartBar LivingFemales;
        internal MiniChartBar DeceasedMales;
        internal MiniChartBar DeceasedFemales;
        internal StackPanel OldestLivingMale;
        internal StackPanel OldestLivingFemale;
        internal StackPanel YoungestLivingMale;
        internal StackPanel YoungestLivingFemale;
        internal StackPanel OldestEverMale;
        internal StackPanel OldestEverFemale;

        /// <summary>
        /// Births tab: earliest and most recent birth by gender, plus StackPanels for the month,
        /// decade and star sign breakdowns.
        /// </summary>
        internal Grid BirthsPanel;
        internal StackPanel EarliestMaleBirth;
        internal StackPanel EarliestFemaleBirth;
        internal StackPanel MostRecentMaleBirth;
        internal StackPanel MostRecentFemaleBirth;
        internal StackPanel BirthsByMonths;
        internal StackPanel BirthsByDecade;
        internal StackPanel StarSigns;

        /// <summary>
        /// Deaths tab: the same layout as the births tab, without star signs.
        /// </summary>
        internal Grid DeathsPanel;
        internal StackPanel EarliestMaleDeath;
        internal StackPanel EarliestFemaleDeath;
        internal StackPanel MostRecentMaleDeath;
        internal StackPanel MostRecentFemaleDeath;
        internal StackPanel DeathsByMonth;
        internal StackPanel DeathsByDecade;

        /// <summary>
        /// Marriages tab: two four-bar series and two six-bar series, each followed by its average
        /// TextBlock, then StackPanels for individual people and for the month and decade
        /// breakdowns.
        /// </summary>
        internal Grid MarriagesPanel;
        internal MiniChartBar MarriagesM1;
        internal MiniChartBar MarriagesM2;
        internal MiniChartBar MarriagesM3;
        internal MiniChartBar MarriagesM4Plus;
        internal TextBlock MarriagesMAverage;
        internal MiniChartBar MarriagesF1;
        internal MiniChartBar MarriagesF2;
        internal MiniChartBar MarriagesF3;
        internal MiniChartBar MarriagesF4Plus;
        internal TextBlock MarriagesFAverage;
        internal MiniChartBar MarriagesAM1;
        internal MiniChartBar MarriagesAM2;
        internal MiniChartBar MarriagesAM3;
        internal MiniChartBar MarriagesAM4;
        internal MiniChartBar MarriagesAM5;
        internal MiniChartBar MarriagesAM6Plus;
        internal TextBlock MarriagesAMAverage;
        internal MiniChartBar MarriagesAF1;
        internal MiniChartBar MarriagesAF2;
        internal MiniChartBar MarriagesAF3;
        internal MiniChartBar MarriagesAF4;
        internal MiniChartBar MarriagesAF5;
        internal MiniChartBar MarriagesAF6Plus;
        internal TextBlock MarriagesAFAverage;
        internal StackPanel MostMarriedMale;
        internal StackPanel MostMarriagedFemale;
        internal StackPanel OldestMarriedMale;
        internal StackPanel OldestMarriedFemale;
        internal StackPanel YoungestMarriedMale;
        internal StackPanel YoungestMarriedFemale;
        internal StackPanel MarriagesByMonths;
        internal StackPanel MarriagesByDecade;

        /// <summary>
        /// Children tab: one eight-bar series and two six-bar series with averages, then
        /// StackPanels for individual parents.
        /// </summary>
        internal Grid ChildrenPanel;
        internal MiniChartBar Children1;
        internal MiniChartBar Children2;
        internal MiniChartBar Children3;
        internal MiniChartBar Children4;
        internal MiniChartBar Children5;
        internal MiniChartBar Children6;
        internal MiniChartBar Children7;
        internal MiniChartBar Children8Plus;
        internal TextBlock ChildrenAverage;
        internal MiniChartBar ChildrenAM1;
        internal MiniChartBar ChildrenAM2;
        internal MiniChartBar ChildrenAM3;
        internal MiniChartBar ChildrenAM4;
        internal MiniChartBar ChildrenAM5;
        internal MiniChartBar ChildrenAM6Plus;
        internal TextBlock ChildrenAMAverage;
        internal MiniChartBar ChildrenAF1;
        internal MiniChartBar ChildrenAF2;
        internal MiniChartBar ChildrenAF3;
        internal MiniChartBar ChildrenAF4;
        internal MiniChartBar ChildrenAF5;
        internal MiniChartBar ChildrenAF6Plus;
        internal TextBlock ChildrenAFAverage;
        internal StackPanel FatherWithMostChildren;
        internal StackPanel MotherWithMostChildren;
        internal StackPanel OldestMaleParent;
        internal StackPanel OldestFemaleParent;
        internal StackPanel YoungestMaleParent;
        internal StackPanel YoungestFemaleParent;

        /// <summary>
        /// Names tab: StackPanels for lists of common names and the gender breakdown.
        /// </summary>
        internal Grid NamesPanel;
        internal StackPanel CommonSurnames;
        internal StackPanel CommonMaleNames;
        internal StackPanel CommonFemaleNames;
        internal StackPanel Genders;

        /// <summary>
        /// Genetics tab: one StackPanel for each trait breakdown.
        /// </summary>
        internal Grid GeneticsPanel;
        internal StackPanel EyeColors;
        internal StackPanel HairColors;
        internal StackPanel BloodGroups;
        internal StackPanel HaplogroupY;
        internal StackPanel HaplogroupM;

        /// <summary>
        /// Attaches the event handlers of the layout.
        /// </summary>
        private void ConnectLayout()
        {
            // Each call adds another subscription, so calling ConnectLayout twice would make every
            // one of these handlers run twice per event.
            IsVisibleChanged += UserControl_IsVisibleChanged;
            PrintMenuItem.Click += PrintButton_Click;
            CloseButton.Click += CloseButton_Click;
            TabPanel.SelectionChanged += TabPanel_SelectionChanged;
        }

        /// <summary>
        /// Returns true only when Biology.Gender equals Gender.Male. Any other value gives false,
        /// so a false result does not mean the person is female. A null person, or a null Biology,
        /// throws before the comparison is made.
        /// </summary>
        private static bool IsMale(Person person)
        {
            return person.Biology.Gender == Gender.Male;
        }

        /// <summary>
        /// Returns true only for exactly one spouse: zero spouses give false, and so do two or
        /// more. When Count() is the LINQ extension, it walks the whole sequence unless the source
        /// is a collection with its own count, so a lazily built Spouses sequence is fully
        /// evaluated on each call.
        /// </summary>
        private static bool HasOneSpouse(Person person)
        {
            return person.Spouses.Count() == 1;
        }
    }
}

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;
using LocalizedResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class FamilyStatisticsView : UserControl
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public FamilyStatisticsView()
        {
            InitializeComponent();
            // The constructor subscribes to the static ThemeManager event and the view never
            // unsubscribes. The manager therefore holds a reference to this control for as long as
            // it lives.
            ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
        }

        private void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            // The theme event is static and fires for every view. Only the statistics view is
            // rebuilt, so that the resource lookups made during loading, such as
            // FindResource("TextStyle"), pick up the new theme.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyStatistics)
            {
                UpdateCurrentTab();
            }
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            Print();
        }

        private void TabPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCurrentTab();
        }

        /// <summary>
        /// This handler fires both when the view is shown and when it is hidden. UpdateCurrentTab
        /// checks IsVisible itself, so hiding the view does no work.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyStatistics)
            {
                UpdateCurrentTab();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing the statistics view returns to the diagram view rather than to the view that
            // was open before.
            ApplicationViewManager.Instance.ShowDiagramView();
        }

        internal void Print()
        {
            string title;
            Grid grid;

            // The action is set to Printing before the title and panel are chosen, and it is reset
            // only at the end of the method. If PrintStats throws, the reset is never reached and
            // the action stays Printing.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Printing;

            if (string.IsNullOrEmpty(Data.Instance.Family.FamilyProperties.Description))
            {
                title = LocalizedResources.Statistics_StatisticsReport;
            }
            else
            {
                // Descriptions longer than 60 characters are cut to their first 60 and marked with
                // "...", so a long family description cannot crowd the report name out of the
                // title. A description of exactly 60 characters is kept whole, with no ellipsis.
                title = Data.Instance.Family.FamilyProperties.Description.Length > 60 ? Data.Instance.Family.FamilyProperties.Description.Substring(0, 60) + "... - " + LocalizedResources.Statistics_StatisticsReport : Data.Instance.Family.FamilyProperties.Description + " - " + LocalizedResources.Statistics_StatisticsReport;
            }
            // The tab header is appended last, so every printed title ends with the name of the
            // tab being printed, for example "Smith family - Statistics report - Births". The cast
            // assumes the selected item is a TabItem; when nothing is selected, SelectedItem is
            // null and the Header access throws.
            title = title + " - " + ((TabItem)TabPanel.SelectedItem).Header;

            // This mapping from tab index to panel must follow the same order as the tabs in the
            // markup and as the switch in UpdateCurrentTab. If a tab is added or reordered, all
            // three must change together or the wrong panel is printed.
            switch (TabPanel.SelectedIndex)
            {
                case 0:
                    grid = SummaryPanel;
                    break;
                case 1:
                    grid = BirthsPanel;
                    break;
                case 2:
                    grid = DeathsPanel;
                    break;
                case 3:
                    grid = NamesPanel;
                    break;
                case 4:
                    grid = MarriagesPanel;
                    break;
                case 5:
                    grid = ChildrenPanel;
                    break;
                case 6:
                    grid = AgesPanel;
                    break;
                case 7:
                    grid = GeneticsPanel;
                    break;
                default:
                    grid = null;
                    break;
            }

            // An index outside 0 to 7, including -1 when no tab is selected, leaves grid null, and
            // then nothing is printed.
            if (grid != null)
            {
                StatisticsPrintManager.PrintStats(grid, title);
            }

            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        private void UpdateCurrentTab()
        {
            // Hidden views are skipped, so a change of tab or theme rebuilds nothing while the
            // view is off screen. The IsVisibleChanged handler reloads the current tab once the
            // view becomes visible again.
            if (!IsVisible)
            {
                return;
            }

            switch (TabPanel.SelectedIndex)
            {
                case 0:
                    LoadSummary();
                    break;
                case 1:
                    LoadBirths();
                    break;
                case 2:
                    LoadDeaths();
                    break;
                case 3:
                    LoadNames();
                    break;
                case 4:
                    LoadMarriages();
                    break;
                case 5:
                    LoadChildren();
                    break;
                case 6:
                    LoadAges();
                    break;
                case 7:
                    LoadGenetics();
                    break;
                default:
                    break;
            }
        }

        private void LoadSummary()
        {
            // When no facts are recorded, MinMaxYear is not used and "?" is shown, because there
            // is no year range to report.
            MinYear.Text = SummaryStatistics.TotalFactsCount != 0 ? GetStringFromCount(SummaryStatistics.MinMaxYear.Item1) : "?";
            MaxYear.Text = SummaryStatistics.TotalFactsCount != 0 ? GetStringFromCount(SummaryStatistics.MinMaxYear.Item2) : "?";

            Generations.Text = GetStringFromCount(SummaryStatistics.MaxGenerations);

            People.Text = GetStringFromCount(SummaryStatistics.PeopleCount);
            Males.Text = GetStringFromCount(SummaryStatistics.MalesCount);
            Females.Text = GetStringFromCount(SummaryStatistics.FemalesCount);

            Marriages.Text = GetStringFromCount(SummaryStatistics.MarriagesCount);
            Divorces.Text = GetStringFromCount(SummaryStatistics.DivorcesCount);
            Relationships.Text = GetStringFromCount(SummaryStatistics.RelationshipsCount);

            Photos.Text = GetStringFromCount(SummaryStatistics.PhotosCount);
            Notes.Text = GetStringFromCount(SummaryStatistics.NotesCount);
            Attachments.Text = GetStringFromCount(SummaryStatistics.AttachmentsCount);
            AudioVideo.Text = GetStringFromCount(SummaryStatistics.AudioVideoCount);

            Places.Text = GetStringFromCount(SummaryStatistics.PlacesCount);
            Addresses.Text = GetStringFromCount(SummaryStatistics.AddressesCount);
            Citations.Text = GetStringFromCount(SummaryStatistics.CitationsCount);
            Sources.Text = GetStringFromCount(SummaryStatistics.SourcesCount);
            Repositories.Text = GetStringFromCount(SummaryStatistics.RepositoriesCount);

            EventsRecorded.Text = GetStringFromCount(SummaryStatistics.TotalFactsCount);
            EventsCitations.Text = SummaryStatistics.CitedFactsPercentage;
            FileProgress.Text = SummaryStatistics.TotalProgressPercentage;
        }

        private void LoadBirths()
        {
            // Every Load method rebuilds its charts and notable-person panels from scratch on each
            // call. Each panel is cleared before a child is added, so repeated refreshes do not
            // pile up entries.
            CreateVerticalStackChart(BirthsByMonths, BirthStatistics.BirthsByMonth);
            CreateVerticalStackChartStarSigns(StarSigns, BirthStatistics.StarSignCount);
            CreateDecadesChart(BirthsByDecade, BirthStatistics.BirthsByDecade);

            CalculateEarliestBirth();
            CalculateMostRecentBirth();
        }

#if FAMILYSTATISTICS_SECOND_COPY
        // A second copy of the tab loaders; the built copy is FamilyStatisticsView.Loaders.xaml.cs.
        private void CalculateEarliestBirth()
        {
            Person possible1 = BirthStatistics.MostEarlyMalePerson;
            Person possible2 = BirthStatistics.MostEarlyFemalePerson;

            if (possible1 != null)
            {
                EarliestMaleBirth.Children.Clear();
                EarliestMaleBirth.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                EarliestMaleBirth.Children.Clear();
                // When no earliest-birth person is found, a styled message takes the panel's place
                // so it is never left empty. FindResource throws if the TextStyle resource cannot
                // be found.
                EarliestMaleBirth.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDatesDocumented, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                EarliestFemaleBirth.Children.Clear();
                EarliestFemaleBirth.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                EarliestFemaleBirth.Children.Clear();
                EarliestFemaleBirth.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDatesDocumented, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void CalculateMostRecentBirth()
        {
            Person possible1 = BirthStatistics.MostRecentMalePerson;
            Person possible2 = BirthStatistics.MostRecentFemalePerson;

            if (possible1 != null)
            {
                MostRecentMaleBirth.Children.Clear();
                MostRecentMaleBirth.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                MostRecentMaleBirth.Children.Clear();
                // An empty most-recent birth shows a "no living males" message, unlike the
                // earliest-birth panels, which report that no dates are documented.
                MostRecentMaleBirth.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingMales, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                MostRecentFemaleBirth.Children.Clear();
                MostRecentFemaleBirth.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                MostRecentFemaleBirth.Children.Clear();
                MostRecentFemaleBirth.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingFemales, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void LoadDeaths()
        {
            int maleLive = Data.Instance.Family.People.Where(person => person.Gender == Person.Genders.Male && Person.GetAliveStatusConsensus(person) == Person.AliveStatus.Alive).Count();
            // Any consensus status other than Alive, including an unknown status, is counted as
            // deceased. The live and dead counts for each gender therefore add up to everyone of
            // that gender.
            int maleDead = Data.Instance.Family.People.Where(person => person.Gender == Person.Genders.Male && Person.GetAliveStatusConsensus(person) != Person.AliveStatus.Alive).Count();
            int femaleLive = Data.Instance.Family.People.Where(person => person.Gender == Person.Genders.Female && Person.GetAliveStatusConsensus(person) == Person.AliveStatus.Alive).Count();
            int femaleDead = Data.Instance.Family.People.Where(person => person.Gender == Person.Genders.Female && Person.GetAliveStatusConsensus(person) != Person.AliveStatus.Alive).Count();
            int total = Data.Instance.Family.People.Count;

            // Each percentage is a share of all people, not of that gender, and integer division
            // truncates it: 7 of 30 people gives 700 / 30 = 23%. Math.Max(total, 1) avoids
            // division by zero when the family is empty, which then shows 0%. People whose gender
            // is neither Male nor Female are counted in total but in none of these four bars.
            LivingMales.Header = maleLive + " (" + (maleLive * 100 / (Math.Max(total, 1))) + "%)";
            DeceasedMales.Header = maleDead + " (" + (maleDead * 100 / (Math.Max(total, 1))) + "%)";
            LivingFemales.Header = femaleLive + " (" + (femaleLive * 100 / (Math.Max(total, 1))) + "%)";
            DeceasedFemales.Header = femaleDead + " (" + (femaleDead * 100 / (Math.Max(total, 1))) + "%)";

            // The bar grows by 3 units per person, plus 5 so an empty category still shows a
            // visible stub. For example, 10 people gives a length of 35.
            LivingMales.BarLength = maleLive * 3 + 5;
            DeceasedMales.BarLength = maleDead * 3 + 5;
            LivingFemales.BarLength = femaleLive * 3 + 5;
            DeceasedFemales.BarLength = femaleDead * 3 + 5;

            CreateVerticalStackChart(DeathsByMonth, DeathStatistics.DeathsByMonth);
            CreateDecadesChart(DeathsByDecade, DeathStatistics.DeathsByDecade);

            Person possible1 = DeathStatistics.MostEarlyMaleDeath;
            Person possible2 = DeathStatistics.MostEarlyFemaleDeath;

            if (possible1 != null)
            {
                EarliestMaleDeath.Children.Clear();
                EarliestMaleDeath.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                EarliestMaleDeath.Children.Clear();
                EarliestMaleDeath.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadMales, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                EarliestFemaleDeath.Children.Clear();
                EarliestFemaleDeath.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                EarliestFemaleDeath.Children.Clear();
                EarliestFemaleDeath.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadFemales, Style = (Style)FindResource("TextStyle") });
            }

            possible1 = DeathStatistics.MostLateMaleDeath;
            possible2 = DeathStatistics.MostLateFemaleDeath;

            if (possible1 != null)
            {
                MostRecentMaleDeath.Children.Clear();
                MostRecentMaleDeath.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                MostRecentMaleDeath.Children.Clear();
                MostRecentMaleDeath.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadMales, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                MostRecentFemaleDeath.Children.Clear();
                MostRecentFemaleDeath.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                MostRecentFemaleDeath.Children.Clear();
                MostRecentFemaleDeath.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadFemales, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void LoadNames()
        {
            StackPanel tempPanel;
            int count = 0;

            CommonMaleNames.Children.Clear();
            foreach (var pair in NameStatistics.CommonMaleFirstNames)
            {
                ListBox box = FamilyExplorer.GetLimitedListBox();
                // The query is deferred and is evaluated when the list box binds, not at this
                // point. It matches first names exactly, so its entries can differ from the
                // counted key if names vary in case or spacing.
                box.DataContext = from person in Data.Instance.Family.People
                    where person.Gender == Person.Genders.Male && person.FirstName == pair.Value
                    select person;
                tempPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                // The bar is scaled against the most frequent name: length = count * 15 / max + 5,
                // with integer division. For a maximum of 12 and a count of 4, that is 60 / 12 + 5
                // = 10, and the top name always gets 20. Max is taken over the whole collection,
                // so a zero maximum would throw, but the loop body only runs when the collection
                // is non-empty.
                tempPanel.Children.Add(new MiniChartBar { BarLength = (pair.Key * 15) / NameStatistics.CommonMaleFirstNames.Max(item => item.Key) + 5, BarOrientation = MiniChartBar.Orientation.Horizontal, BarThickness = 8, FontSize = 11, Header = pair.Key.ToString(), HeaderAlignment = MiniChartBar.Alignment.Left, HeaderMinimumWidth = 25 });
                tempPanel.Children.Add(new TextBlock { Text = pair.Value, VerticalAlignment = VerticalAlignment.Center, Width = 120, Margin = new Thickness(3, 1, 1, 1), Padding = new Thickness(5, 1, 1, 1) });
                tempPanel.Children.Add(box);
                CommonMaleNames.Children.Add(tempPanel);
                // Only the first 15 entries are shown, taken in the order the statistics
                // collection yields them.
                if (++count == 15)
                {
                    break;
                }
            }

            count = 0;
            CommonFemaleNames.Children.Clear();
            foreach (var pair in NameStatistics.CommonFemaleFirstNames)
            {
                ListBox box = FamilyExplorer.GetLimitedListBox();
                box.DataContext = from person in Data.Instance.Family.People
                                  where person.Gender == Person.Genders.Female && person.FirstName == pair.Value
                                  select person;
                tempPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                tempPanel.Children.Add(new MiniChartBar { BarLength = (pair.Key * 15) / NameStatistics.CommonFemaleFirstNames.Max(item => item.Key) + 5, BarOrientation = MiniChartBar.Orientation.Horizontal, BarThickness = 8, FontSize = 11, Header = pair.Key.ToString(), HeaderAlignment = MiniChartBar.Alignment.Left, HeaderMinimumWidth = 25 });
                tempPanel.Children.Add(new TextBlock { Text = pair.Value, VerticalAlignment = VerticalAlignment.Center, Width = 120, Margin = new Thickness(3, 1, 1, 1), Padding = new Thickness(5, 1, 1, 1) });
                tempPanel.Children.Add(box);
                CommonFemaleNames.Children.Add(tempPanel);
                if (++count == 15)
                {
                    break;
                }
            }

            count = 0;
            CommonSurnames.Children.Clear();
            foreach (var pair in NameStatistics.CommonSurnames)
            {
                ListBox box = FamilyExplorer.GetLimitedListBox();
                // Surnames are matched regardless of gender, unlike the first-name lists above.
                box.DataContext = from person in Data.Instance.Family.People
                                  where person.LastName == pair.Value
                                  select person;
                tempPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                tempPanel.Children.Add(new MiniChartBar { BarLength = (pair.Key * 15) / NameStatistics.CommonSurnames.Max(item => item.Key) + 5, BarOrientation = MiniChartBar.Orientation.Horizontal, BarThickness = 8, FontSize = 11, Header = pair.Key.ToString(), HeaderAlignment = MiniChartBar.Alignment.Left, HeaderMinimumWidth = 25 });
                tempPanel.Children.Add(new TextBlock { Text = pair.Value, VerticalAlignment = VerticalAlignment.Center, Width = 120, Margin = new Thickness(3, 1, 1, 1), Padding = new Thickness(5, 1, 1, 1) });
                tempPanel.Children.Add(box);
                CommonSurnames.Children.Add(tempPanel);
                if (++count == 15)
                {
                    break;
                }
            }
        }

        private void LoadMarriages()
        {
            MarriagesMAverage.Text = MarriageStatistics.AverageChildrenMale.ToString();
            // The threshold numbers are passed to the chart helper as category boundaries. There
            // is one fewer number than bar controls, because the last control is the open-ended
            // "plus" bucket: here 1, 2, 3 and 4+ marriages.
            CreateChildrenAverageChart(MarriagesM1, MarriagesM2, MarriagesM3, MarriagesM4Plus, 1, 2, 3, 4, MarriageStatistics.FatherByMarriagesNumber);

            MarriagesFAverage.Text = MarriageStatistics.AverageChildrenFemale.ToString();
            CreateChildrenAverageChart(MarriagesF1, MarriagesF2, MarriagesF3, MarriagesF4Plus, 1, 2, 3, 4, MarriageStatistics.MotherByMarriagesNumber);

            MarriagesAMAverage.Text = MarriageStatistics.AverageAgeMale.ToString();
            // The age boundaries 20 to 60 give six buckets, the last one holding ages 60 and
            // above.
            CreateChildrenAverageChart(MarriagesAM1, MarriagesAM2, MarriagesAM3, MarriagesAM4, MarriagesAM5, MarriagesAM6Plus, 20, 30, 40, 50, 60, MarriageStatistics.FatherAgeByMarriage);

            MarriagesAFAverage.Text = MarriageStatistics.AverageAgeFemale.ToString();
            CreateChildrenAverageChart(MarriagesAF1, MarriagesAF2, MarriagesAF3, MarriagesAF4, MarriagesAF5, MarriagesAF6Plus, 20, 30, 40, 50, 60, MarriageStatistics.MotherAgeByMarriage);

            CreateDecadesChart(MarriagesByDecade, MarriageStatistics.MarriagesByDecade);
            CreateVerticalStackChart(MarriagesByMonths, MarriageStatistics.MarriagesByMonth);

            Person possible1;
            Person possible2;

            possible1 = MarriageStatistics.MostFatherByMarriage;
            possible2 = MarriageStatistics.MostMotherByMarriage;

            if (possible1 != null)
            {
                MostMarriedMale.Children.Clear();
                MostMarriedMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                MostMarriedMale.Children.Clear();
                MostMarriedMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                MostMarriagedFemale.Children.Clear();
                MostMarriagedFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                MostMarriagedFemale.Children.Clear();
                MostMarriagedFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }

            possible1 = MarriageStatistics.YoungestFatherByMarriage;
            possible2 = MarriageStatistics.YoungestMotherByMarriage;

            if (possible1 != null)
            {
                YoungestMarriedMale.Children.Clear();
                YoungestMarriedMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                YoungestMarriedMale.Children.Clear();
                YoungestMarriedMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                YoungestMarriedFemale.Children.Clear();
                YoungestMarriedFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                YoungestMarriedFemale.Children.Clear();
                YoungestMarriedFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }

            possible1 = MarriageStatistics.OldestFatherByMarriage;
            possible2 = MarriageStatistics.OldestMotherByMarriage;

            if (possible1 != null)
            {
                OldestMarriedMale.Children.Clear();
                OldestMarriedMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                OldestMarriedMale.Children.Clear();
                OldestMarriedMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                OldestMarriedFemale.Children.Clear();
                OldestMarriedFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                OldestMarriedFemale.Children.Clear();
                OldestMarriedFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoMarriages, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void LoadChildren()
        {
            ChildrenAverage.Text = ChildrenStatistics.AverageChildren.ToString();
            // Eight bars for seven boundaries: 1 to 7 children, with the last bar counting 8 or
            // more.
            CreateChildrenAverageChart(Children1, Children2, Children3, Children4, Children5, Children6, Children7, Children8Plus, 1, 2, 3, 4, 5, 6, 7, 8, ChildrenStatistics.ChildrenCount);

            ChildrenAMAverage.Text = ChildrenStatistics.AverageAgeFather.ToString();
            CreateChildrenAverageChart(ChildrenAM1, ChildrenAM2, ChildrenAM3, ChildrenAM4, ChildrenAM5, ChildrenAM6Plus, 20, 30, 40, 50, 60, ChildrenStatistics.FatherAgeCount);

            ChildrenAFAverage.Text = ChildrenStatistics.AverageAgeMother.ToString();
            CreateChildrenAverageChart(ChildrenAF1, ChildrenAF2, ChildrenAF3, ChildrenAF4, ChildrenAF5, ChildrenAF6Plus, 20, 30, 40, 50, 60, ChildrenStatistics.MotherAgeCount);

            Person possible1 = ChildrenStatistics.MostChildrenFatherPerson;
            Person possible2 = ChildrenStatistics.MostChildrenMotherPerson;

            if (possible1 != null)
            {
                FatherWithMostChildren.Children.Clear();
                FatherWithMostChildren.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                FatherWithMostChildren.Children.Clear();
                FatherWithMostChildren.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                MotherWithMostChildren.Children.Clear();
                MotherWithMostChildren.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                MotherWithMostChildren.Children.Clear();
                MotherWithMostChildren.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }

            possible1 = ChildrenStatistics.YoungestMaleParent;
            possible2 = ChildrenStatistics.YoungestFemaleParent;

            if (possible1 != null)
            {
                YoungestMaleParent.Children.Clear();
                YoungestMaleParent.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                YoungestMaleParent.Children.Clear();
                YoungestMaleParent.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                YoungestFemaleParent.Children.Clear();
                YoungestFemaleParent.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                YoungestFemaleParent.Children.Clear();
                YoungestFemaleParent.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }

            possible1 = ChildrenStatistics.OldestMaleParent;
            possible2 = ChildrenStatistics.OldestFemaleParent;

            if (possible1 != null)
            {
                OldestMaleParent.Children.Clear();
                OldestMaleParent.Children.Add(FamilyExplorer.GetUniqueListBox(possible1));
            }
            else
            {
                OldestMaleParent.Children.Clear();
                OldestMaleParent.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }

            if (possible2 != null)
            {
                OldestFemaleParent.Children.Clear();
                OldestFemaleParent.Children.Add(FamilyExplorer.GetUniqueListBox(possible2));
            }
            else
            {
                OldestFemaleParent.Children.Clear();
                OldestFemaleParent.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoChildren, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void LoadAges()
        {
            Person possible;
            AgeAverage.Text = AgeStatistics.AverageAge.ToString();
            // Nine decade boundaries feed ten bars, from 0 to 9 up to 90 and older. The male and
            // female charts below stop at 60+ with seven bars.
            CreateChildrenAverageChart(Ages0, Ages1, Ages2, Ages3, Ages4, Ages5, Ages6, Ages7, Ages8, Ages9Plus, 10, 20, 30, 40, 50, 60, 70, 80, 90, AgeStatistics.AgeCount);

            AgeMAverage.Text = AgeStatistics.AverageMaleAge.ToString();
            CreateChildrenAverageChart(AgeM0, AgeM1, AgeM2, AgeM3, AgeM4, AgeM5, AgeM6Plus, 10, 20, 30, 40, 50, 60, AgeStatistics.AgeMaleCount);

            possible = AgeStatistics.YoungestLivingMaleCount;
            // When no person qualifies, the matching message for living or dead people is shown
            // instead of a list, so every panel always holds exactly one child.
            if (possible != null)
            {
                YoungestLivingMale.Children.Clear();
                YoungestLivingMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                YoungestLivingMale.Children.Clear();
                YoungestLivingMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingPeople, Style = (Style)FindResource("TextStyle") });
            }

            possible = AgeStatistics.OldestLivingMaleCount;
            if (possible != null)
            {
                OldestLivingMale.Children.Clear();
                OldestLivingMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                OldestLivingMale.Children.Clear();
                OldestLivingMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingPeople, Style = (Style)FindResource("TextStyle") });
            }

            possible = AgeStatistics.OldestDeadMaleCount;
            if (possible != null)
            {
                OldestEverMale.Children.Clear();
                OldestEverMale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                OldestEverMale.Children.Clear();
                OldestEverMale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadPeople, Style = (Style)FindResource("TextStyle") });
            }

            AgeFAverage.Text = AgeStatistics.AverageFemaleAge.ToString();
            CreateChildrenAverageChart(AgeF0, AgeF1, AgeF2, AgeF3, AgeF4, AgeF5, AgeF6Plus, 10, 20, 30, 40, 50, 60, AgeStatistics.AgeFemaleCount);

            possible = AgeStatistics.YoungestLivingFemaleCount;
            if (possible != null)
            {
                YoungestLivingFemale.Children.Clear();
                YoungestLivingFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                YoungestLivingFemale.Children.Clear();
                YoungestLivingFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingPeople, Style = (Style)FindResource("TextStyle") });
            }

            possible = AgeStatistics.OldestLivingFemaleCount;
            if (possible != null)
            {
                OldestLivingFemale.Children.Clear();
                OldestLivingFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                OldestLivingFemale.Children.Clear();
                OldestLivingFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoLivingPeople, Style = (Style)FindResource("TextStyle") });
            }

            possible = AgeStatistics.OldestDeadFemaleCount;
            if (possible != null)
            {
                OldestEverFemale.Children.Clear();
                OldestEverFemale.Children.Add(FamilyExplorer.GetUniqueListBox(possible));
            }
            else
            {
                OldestEverFemale.Children.Clear();
                OldestEverFemale.Children.Add(new TextBlock { Text = LocalizedResources.Statistics_NoDeadPeople, Style = (Style)FindResource("TextStyle") });
            }
        }

        private void LoadGenetics()
        {
            // Each genetic trait is drawn as a separate horizontal stack chart from its own
            // statistics collection.
            CreateHorizontalStackChart(EyeColors, GeneticsStatistics.EyeColorStatistics);
            CreateHorizontalStackChart(Genders, GeneticsStatistics.GenderStatistics);
            CreateHorizontalStackChart(HairColors, GeneticsStatistics.HairColorStatistics);
            CreateHorizontalStackChart(BloodGroups, GeneticsStatistics.BloodGroupStatistics);
            CreateHorizontalStackChart(HaplogroupY, GeneticsStatistics.HaplogroupYStatistics);
            CreateHorizontalStackChart(HaplogroupM, GeneticsStatistics.HaplogroupMStatistics);
        }
#endif
    }
}

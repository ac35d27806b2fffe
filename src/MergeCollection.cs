/*
 * Gathers the results of a merge and turns them into localized summary lines. Callers fill the
 * new-people and duplicate-pair sets and set the counters for tasks, sources and repositories.
 * Each summary property builds its text from the current state on every read, so it reflects
 * whatever has been added since the last read. ResetMergeCollection clears the sets in place and
 * zeroes the counters so one instance can be reused; Success is left as it was.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public class MergeCollection
    {
        #region Properties

        /// <summary>
        /// Created once in the constructor and never replaced. Callers add to it through
        /// DuplicatePeople, and ResetMergeCollection empties it in place.
        /// </summary>
        private readonly HashSet<DuplicatePersonPair> _duplicatePeople;
        /// <summary>
        /// Same lifetime as _duplicatePeople: built once, filled through NewPeople and cleared in
        /// place on reset.
        /// </summary>
        private readonly HashSet<Person> _newPeople;

        public HashSet<DuplicatePersonPair> DuplicatePeople
        {
            get { return this._duplicatePeople; }
        }

        public HashSet<Person> NewPeople
        {
            get { return this._newPeople; }
        }

        /// <summary>
        /// The counters are plain settable values with no checks. The summaries treat only values
        /// above zero as present, so a negative count reads the same as zero.
        /// </summary>
        public int NewTasks { get; set; }
        public int DuplicateTasks { get; set; }
        public int NewSources { get; set; }
        public int DuplicateSources { get; set; }
        public int NewRepositories { get; set; }
        public int DuplicateRepositories { get; set; }
        /// <summary>
        /// Neither the constructor nor ResetMergeCollection assigns this, so it starts false and
        /// keeps its value across resets.
        /// </summary>
        public bool Success { get; set; }

        public string MergePeopleSummary
        {
            get
            {
                string strConstruction;

                // Distinct on a HashSet yields the same count as the set itself, so this branch is
                // taken whenever at least one duplicate pair has been added.
                if (this.DuplicatePeople.Distinct().Count() > 0)
                {
                    // The labels and counts are joined with strings returned by eyj01t0av. For
                    // example, 3 new people and 2 duplicates give the imported-people label, 3,
                    // the duplicate-people label, then 2.
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_ImportedPeopleColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17364);
                    strConstruction += this.NewPeople.Distinct().Count();
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17370);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_DuplicatePeopleColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17376);
                    strConstruction += this.DuplicatePeople.Distinct().Count();
                }
                else
                {
                    // With no duplicates this branch runs even when NewPeople is empty. Unlike the
                    // other summaries there is no separate "none" text, so the count simply reads
                    // 0.
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_All;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17382);
                    strConstruction += this.NewPeople.Distinct().Count();
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17388);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_PeopleImported;
                }

                return strConstruction;
            }
        }

        public string MergeSourcesSummary
        {
            get
            {
                string strConstruction;

                // Duplicates are checked first, so any merged source selects the two-count form
                // even when NewSources is 0. For example, 0 new and 1 merged shows both counts.
                if (this.DuplicateSources > 0)
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_ImportedSourcesColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17394);
                    strConstruction += this.NewSources;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17400);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_MergedSourcesColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17406);
                    strConstruction += this.DuplicateSources;
                }
                else if (this.NewSources > 0)
                {
                    // Reached only with no duplicates and at least one new source. For example,
                    // NewSources 4 gives the all-label, 4, and the sources-imported label.
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_All;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17412);
                    strConstruction += this.NewSources;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17418);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_SourcesImported;
                }
                else
                {
                    // Both source counts are zero or below.
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_NoSources;
                }

                return strConstruction;
            }
        }

        public string MergeRepositoriesSummary
        {
            get
            {
                string strConstruction;

                // Same three-way choice as MergeSourcesSummary, applied to the repository
                // counters: merged first, then new only, then the no-repositories text.
                if (this.DuplicateRepositories > 0)
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_ImportedRepositoriesColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17424);
                    strConstruction += this.NewRepositories;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17430);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_MergedRepositoriesColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17436);
                    strConstruction += this.DuplicateRepositories;
                }
                else if (this.NewRepositories > 0)
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_All;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17442);
                    strConstruction += this.NewRepositories;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17448);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_RepositoriesImported;
                }
                else
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_NoRepositories;
                }

                return strConstruction;
            }
        }

        public string MergeTasksSummary
        {
            get
            {
                string strConstruction;

                // Same three-way choice again, applied to the task counters. DuplicateTasks above
                // zero wins over NewTasks.
                if (this.DuplicateTasks > 0)
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_ImportedTasksColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17454);
                    strConstruction += this.NewTasks;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17460);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_MergedTasksColon;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17466);
                    strConstruction += this.DuplicateTasks;
                }
                else if (this.NewTasks > 0)
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_All;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17472);
                    strConstruction += this.NewTasks;
                    strConstruction += ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(17478);
                    strConstruction += Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_TasksImported;
                }
                else
                {
                    strConstruction = Telvozo.MyFamilyTreeLocalization.Properties.Resources.MergeDialog_NoTasks;
                }

                return strConstruction;
            }
        }

        /// <summary>
        /// Returns the duplicate pairs whose records differ in data, for example so they can be
        /// shown for resolution; pairs without differences are left out.
        /// </summary>
        public HashSet<DuplicatePersonPair> DuplicatePeopleWithDataDifferences
        {
            get
            {
                HashSet<DuplicatePersonPair> results;

                // A new set is built on every read, so adding to or removing from the returned set
                // leaves DuplicatePeople unchanged.
                results = new HashSet<DuplicatePersonPair>();
                // Keeps only pairs whose DataDifferences flag is true. Because the target is a
                // HashSet, each pair appears at most once.
                results.AddRange((from pair in this.DuplicatePeople
                    where pair.DataDifferences
                    select pair).Distinct());

                return results;
            }
        }


        #endregion

        #region Methods

        #region Constructors

        /// <summary>
        /// The counters are zeroed explicitly, matching their defaults, so a new instance is in the
        /// same state ResetMergeCollection leaves behind, apart from Success.
        /// </summary>
        public MergeCollection()
        {
            this._newPeople = new HashSet<Person>();
            this._duplicatePeople = new HashSet<DuplicatePersonPair>();

            this.NewSources = 0;
            this.DuplicateSources = 0;

            this.NewTasks = 0;
            this.DuplicateTasks = 0;
            this.NewRepositories = 0;
            this.DuplicateRepositories = 0;
        }

        #endregion

        /// <summary>
        /// Clears the existing sets rather than replacing them, so code holding the sets from
        /// NewPeople or DuplicatePeople sees them empty afterwards. Success is not reset here.
        /// </summary>
        public void ResetMergeCollection()
        {
            this.NewPeople.Clear();
            this.DuplicatePeople.Clear();
            this.NewSources = 0;
            this.DuplicateSources = 0;
            this.NewTasks = 0;
            this.DuplicateTasks = 0;
            this.NewRepositories = 0;
            this.DuplicateRepositories = 0;
        }

        #endregion
    }
}

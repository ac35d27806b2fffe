/*
 * Folds another data set's tasks, repositories and sources into this DataCollection by matching
 * records on their string Id. Each pass follows the same path. Incoming records whose Id already
 * exists here are removed from the incoming collection and counted as duplicates on
 * MergeCollection. Records that still clash get a fresh Guid Id. The remaining incoming records
 * are counted as new and appended to this instance's collection. The repository and source passes
 * also hand old and new Ids to CorrectRepositoryId and CorrectSourceId for the incoming sources
 * and people, and all incoming collections are changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Takes the incoming tasks directly rather than a DataCollection and removes entries from
        /// them, so the caller's collection ends up holding only the tasks appended here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MergeTasks(TaskCollection tasksToMerge)
        {
            var mergeTasks = new HashSet<Task>();

            // The join picks incoming tasks that share an Id with an existing task, so the
            // existing task is kept and the incoming one is dropped. For example, incoming Ids A
            // and B against existing A give DuplicateTasks 1 and NewTasks 1.
            CollectionExtensions.AddRange(mergeTasks, from p1 in tasksToMerge
                                                      join p2 in TaskCollection on p1.Id equals p2.Id
                                                      select p1);

            foreach (var task1 in mergeTasks)
            {
                tasksToMerge.Remove(task1);
            }

            MergeCollection.DuplicateTasks = mergeTasks.Count();

            var newTasks = new HashSet<Task>();

            CollectionExtensions.AddRange(newTasks, from p1 in tasksToMerge
                                                    from p2 in TaskCollection
                                                    where p1.Id == p2.Id
                                                    select p1);

            foreach (var task2 in newTasks)
            {
                tasksToMerge.Remove(task2);
            }

            foreach (var task4 in newTasks)
            {
                // A fresh Guid string gives the task an Id that no existing task holds.
                task4.Id = Guid.NewGuid().ToString();
            }

            CollectionExtensions.AddRange(tasksToMerge, newTasks);

            // Counted before the append, so it reflects only incoming tasks.
            MergeCollection.NewTasks = tasksToMerge.Count();

            CollectionExtensions.AddRange(TaskCollection, tasksToMerge);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MergeRepositories(DataCollection merge)
        {
            var duplicates = new HashSet<DuplicateRepositoryPair>();

            // Each pair holds the incoming repository and the existing one with the same Id, and
            // these pairs drive both the removal and the duplicate count.
            duplicates.AddRange(from p1 in merge.RepositoryCollection
                                join p2 in RepositoryCollection on p1.Id equals p2.Id
                                select new DuplicateRepositoryPair(p1, p2));

            // Removing the incoming copy leaves the existing repository as the one that sources
            // naming this Id resolve to.
            foreach (var keyValuePair in duplicates)
                merge.RepositoryCollection.Remove(keyValuePair.NewRepository);

            MergeCollection.DuplicateRepositories = duplicates.Count();

            foreach (var keyValuePair in duplicates)
                CorrectRepositoryId(merge.SourceCollection, keyValuePair.NewRepository.Id, keyValuePair.OldRepository.Id);

            var mergeRepository = new HashSet<Repository>();

            CollectionExtensions.AddRange(mergeRepository, from r1 in merge.RepositoryCollection
                                                           from r2 in RepositoryCollection
                                                           where r1.Id == r2.Id
                                                           select r1);

            foreach (var repository in mergeRepository)
            {
                merge.RepositoryCollection.Remove(repository);
            }

            foreach (var repository in mergeRepository)
            {
                // The old Id is saved before the Guid is assigned, because CorrectRepositoryId
                // needs both to redirect incoming sources that named the old Id.
                var oldRepository = repository.Id;
                repository.Id = Guid.NewGuid().ToString();
                CorrectRepositoryId(merge.SourceCollection, oldRepository, repository.Id);
            }

            CollectionExtensions.AddRange(merge.RepositoryCollection, mergeRepository);

            // For example, three incoming repositories with one Id already present here give
            // DuplicateRepositories 1 and NewRepositories 2.
            MergeCollection.NewRepositories = merge.RepositoryCollection.Count();

            CollectionExtensions.AddRange(RepositoryCollection, merge.RepositoryCollection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MergeSources(DataCollection merge)
        {
            var duplicates = new HashSet<DuplicateSourcePair>();
            var newSources = new HashSet<Source>();
            string oldSource;

            // Pairs each incoming source with the existing source of the same Id, and these pairs
            // drive both the removal and the DuplicateSources count.
            duplicates.AddRange(from p1 in merge.SourceCollection
                                join p2 in SourceCollection on p1.Id equals p2.Id
                                select new DuplicateSourcePair(p1, p2));

            foreach (DuplicateSourcePair duplicate in duplicates)
            {
                merge.SourceCollection.Remove(duplicate.NewSource);
            }

            MergeCollection.DuplicateSources = duplicates.Count();

            foreach (DuplicateSourcePair duplicate in duplicates)
            {
                CorrectSourceId(merge.PeopleCollection, duplicate.NewSource.Id, duplicate.OldSource.Id);
            }

            CollectionExtensions.AddRange(newSources, from s1 in merge.SourceCollection
                                                      from s2 in SourceCollection
                                                      where s1.Id == s2.Id
                                                      select s1);

            foreach (var source in newSources)
            {
                merge.SourceCollection.Remove(source);
            }

            foreach (var source1 in newSources)
            {
                // Saved before reassignment, since afterwards only the new Id is reachable through
                // source1.
                oldSource = source1.Id;
                source1.Id = Guid.NewGuid().ToString();
                CorrectSourceId(merge.PeopleCollection, oldSource, source1.Id);
            }

            CollectionExtensions.AddRange(merge.SourceCollection, newSources);

            // Counted before the append, so it covers only incoming sources.
            MergeCollection.NewSources = merge.SourceCollection.Count();

            CollectionExtensions.AddRange(SourceCollection, merge.SourceCollection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CorrectRepositoryId(SourceCollection sourcesToMerge, string oldRepositoryId, string newRepositoryId)
        {
            // Matching is plain string equality on Repository, so only exact matches change, and a
            // null oldRepositoryId selects sources whose Repository is null. The loop only sets a
            // property and never adds to or removes from sourcesToMerge while the Where result is
            // enumerated.
            foreach (var source in sourcesToMerge.Where(s => s.Repository == oldRepositoryId))
            {
                source.Repository = newRepositoryId;
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The class for helping the generation set creation.
    /// </summary>
    internal static class GenerationSetHelper
    {

        /// <summary>
        /// Counts the generations from the person up to the deepest known natural ancestors, the
        /// person's own included, walking one generation per loop pass. Returns 1 when the person
        /// has no natural parents, 3 when grandparents are the deepest known level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetGenerationSet(Person currentPerson)
        {
            List<GenerationSet> personGenerationsList = new List<GenerationSet>();
            List<Person> currentPersonsList = new List<Person>();
            currentPersonsList.Add(currentPerson);
            List<string> treatedPerson = new List<string>();
            int loopCounter = 1;

            personGenerationsList.Add(new GenerationSet(0, currentPerson.Id));

            do
            {
                List<Person> nextPersonsList = new List<Person>();

                // A parent reached through two children in the same generation is added once. A
                // parent whose Id was already treated in an earlier pass is dropped, so repeated
                // ancestors are not walked again and the loop ends.
                foreach (Person person in currentPersonsList.SelectMany(p => p.NaturalParents))
                {
                    if (!nextPersonsList.Contains(person)) nextPersonsList.Add(person);

                    if (!treatedPerson.Contains(person.Id))
                    {
                        treatedPerson.Add(person.Id);
                        personGenerationsList.Add(new GenerationSet(loopCounter, person.Id));
                    }
                    else if (personGenerationsList.Any(g => g.ParentId == person.Id && g.Level < loopCounter))
                    {
                        nextPersonsList.Remove(person);
                    }
                }

                currentPersonsList.Clear();
                currentPersonsList.AddRange(nextPersonsList);
                nextPersonsList.Clear();
                loopCounter++;
            } while (currentPersonsList.Count > 0);

            // The counter is two past the last level that produced parents, because the final pass
            // finds nobody and still increments it, so one less counts levels 0 to that level.
            return loopCounter - 1;
        }

        /// <summary>
        /// Same walk as GetGenerationSet, but returns every ancestor with the level at which it was
        /// first reached. The person itself is always the first entry at level 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<GenerationSet> GetGenerationSetList(Person currentPerson)
        {
            List<GenerationSet> personGenerationsList = new List<GenerationSet>();
            List<Person> currentPersonsList = new List<Person>();
            currentPersonsList.Add(currentPerson);
            List<string> treatedPerson = new List<string>();
            int loopCounter = 1;

            personGenerationsList.Add(new GenerationSet(0, currentPerson.Id));

            do
            {
                List<Person> nextPersonsList = new List<Person>();

                foreach (Person person in currentPersonsList.SelectMany(p => p.NaturalParents))
                {
                    if (!nextPersonsList.Contains(person)) nextPersonsList.Add(person);

                    if (!treatedPerson.Contains(person.Id))
                    {
                        treatedPerson.Add(person.Id);
                        personGenerationsList.Add(new GenerationSet(loopCounter, person.Id));
                    }
                    else if (personGenerationsList.Any(g => g.ParentId == person.Id && g.Level < loopCounter))
                    {
                        nextPersonsList.Remove(person);
                    }
                }

                currentPersonsList.Clear();
                currentPersonsList.AddRange(nextPersonsList);
                nextPersonsList.Clear();
                loopCounter++;
            } while (currentPersonsList.Count > 0);

            return personGenerationsList;
        }

        /// <summary>
        /// Finds the level, in the first list, of the first entry whose ParentId also appears in
        /// the second list. Lists from GetGenerationSetList are ordered by level, so this is the
        /// nearest shared ancestor. Returns 0 when nothing is shared, the same value as a shared
        /// level-0 entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetDistance(IEnumerable<GenerationSet> personGenerations1, IEnumerable<GenerationSet> personGenerations2)
        {
            return personGenerations1.Where(g1 => personGenerations2.Any(g2 => g2.ParentId == g1.ParentId)).Select(g1 => g1.Level).FirstOrDefault();
        }
    }
}

/*
 * Decides whether two people or two pieces of text count as matching. People match on the start
 * dates of their birth and death facts, and text matches when both strings hold the same words in
 * any order after localized replacements are applied.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.Generic;

    public static class ComparisonHelper
    {
        #region public static bool CompareBirthDeathDates( Person x, Person y )

        /// <summary>
        /// Compares the birth and death dates of two Persons
        /// </summary>
        /// <param name="x">First Person</param>
        /// <param name="y">Second Person</param>
        public static bool CompareBirthDeathDates(Person x, Person y)
        {
            // Both people must be non-null, since their Birth and Death facts are read straight
            // away.
            DateTime? xBirthDate = x.Birth.FactDate.StartDate;
            DateTime? yBirthDate = y.Birth.FactDate.StartDate;
            DateTime? xDeathDate = x.Death.FactDate.StartDate;
            DateTime? yDeathDate = y.Death.FactDate.StartDate;

            // Returns false when neither pair has both dates, for example x with only a birth and
            // y with only a death.
            if ((!xBirthDate.HasValue || !yBirthDate.HasValue) && (!xDeathDate.HasValue || !yDeathDate.HasValue))
                return false;

            if (!yDeathDate.HasValue && !xDeathDate.HasValue && yBirthDate.HasValue && xBirthDate.HasValue)
                return yBirthDate == xBirthDate;

            if (yDeathDate.HasValue && xDeathDate.HasValue && !yBirthDate.HasValue && !xBirthDate.HasValue)
                return yDeathDate == xDeathDate;

            // Reached only when at least one pair is fully dated, and a pair with a date on only
            // one side never compares equal. For example, births 1900 and 1900 with deaths 1950
            // and null give true through the births.
            return yBirthDate == xBirthDate || yDeathDate == xDeathDate;
        }

        #endregion

        #region public static bool CompareStrings( string oldValue, string newValue )

        // A simple function to compare the words of two strings
        public static bool CompareStrings(string oldValue, string newValue)
        {
            string[] a, b;
            List<string> oldItems;
            List<string> newItems;
            string pattern = Telvozo.MyFamilyTreeLocalization.Properties.Resources.WordsThatMayChange;
            string replacement = Telvozo.MyFamilyTreeLocalization.Properties.Resources.And;
            string deformatte = Telvozo.MyFamilyTreeLocalization.Properties.Resources.Backslash;

            // Both strings must be non-null, because Replace is called on them directly.
            oldValue = oldValue.Replace(pattern, string.Empty);
            oldValue = oldValue.Replace(replacement, deformatte);
            // Split with no arguments breaks on whitespace, and runs of spaces leave empty entries
            // that are kept in the list.
            a = oldValue.Split();

            oldItems = new List<string>();
            foreach (string word in a)
            {
                oldItems.Add(word);
                // Sorting makes word order irrelevant, so "John Smith" and "Smith John" both end
                // up as "John Smith".
                oldItems.Sort();
            }

            newValue = newValue.Replace(pattern, string.Empty);
            newValue = newValue.Replace(replacement, deformatte);
            b = newValue.Split();

            newItems = new List<string>();
            foreach (string word in b)
            {
                newItems.Add(word);
                newItems.Sort();
            }

            // Joining the sorted lists gives true only when both strings hold the same words the
            // same number of times.
            return string.Join(" ", newItems) == string.Join(" ", oldItems);
        }

        #endregion
    }
}

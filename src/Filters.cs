/*
 * Decides whether list items pass a user-entered search text. Filter keeps a trimmed text set
 * through Parse and matches a string either by comparing DoubleMetaphone keys of both strings or
 * by a case-insensitive substring search; FilterCallback is the per-item entry point.
 * ExistingFilter narrows Person items relative to Data.Instance.People.Current, dropping that
 * person and, by flags, close relatives, then checking gender and name. TaskFilter tests the Task
 * fields whose column switches are on in Properties.Settings. Call Parse, or set FilterText,
 * before filtering: while FilterText is null nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public class Filter
    {
        /// <summary>
        /// One instance is reused for both the item text and the filter text, so the keys from each
        /// ComputeKeys call are copied into locals before the next call.
        /// </summary>
        private DoubleMetaphone doubleMetaphone = new DoubleMetaphone();
        private string filterText;
        public string FilterText
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return filterText;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                filterText = value;
            }
        }

        /// <summary>
        /// True after Parse gets null, empty or whitespace-only input, since Parse stores
        /// string.Empty then.
        /// </summary>
        public bool IsEmpty
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return string.IsNullOrEmpty(FilterText);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Matches(string text)
        {
            // A null item text or a null filter text never matches, even when the other is set.
            if (text == null)
                return false;

            if (FilterText == null)
                return false;

            // Key matching runs only for filter texts of four or more characters; "Jon" skips it
            // and falls through to the substring test.
            if (Properties.Settings.Default.MatchSimilarSpellings && FilterText.Length > 3)
            {
                doubleMetaphone.ComputeKeys(text);
                string primary = doubleMetaphone.PrimaryKey;
                string alternate = doubleMetaphone.AlternateKey;

                doubleMetaphone.ComputeKeys(FilterText);
                string query_primary = doubleMetaphone.PrimaryKey;
                string query_alternate = doubleMetaphone.AlternateKey;

                // All four pairings of item keys and query keys are tried, so either spelling
                // variant on each side can produce a match.
                if (KeyStartsWith(primary, query_primary)
                    || KeyStartsWith(primary, query_alternate)
                    || KeyStartsWith(alternate, query_primary)
                    || KeyStartsWith(alternate, query_alternate))
                    return true;
            }

            // Reached when key matching is off, too short, or found nothing; an empty FilterText
            // gives IndexOf 0, so every non-null text matches.
            return text.IndexOf(FilterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Compares only the first three characters of the query key as a prefix; query "ABCD"
        /// matches key "ABCX", while a query of two characters never matches.
        /// </summary>
        private static bool KeyStartsWith(string key, string query)
        {
            return !string.IsNullOrEmpty(key)
                && !string.IsNullOrEmpty(query)
                && query.Length > 2
                && key.StartsWith(query.Substring(0, 3), StringComparison.CurrentCultureIgnoreCase);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Parse(string text)
        {
            // Whitespace-only or null input is stored as string.Empty rather than null, so Matches
            // then accepts any non-null text.
            FilterText = string.IsNullOrWhiteSpace(text) ? string.Empty : text.Trim();
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual bool FilterCallback(object item)
        {
            // The base filter matches on the item's ToString text.
            return Matches(item.ToString());
        }
    }

    public class ExistingFilter : Filter
	{
        /// <summary>
        /// Child selectors handed to TreeHelper.DepthFirstTraversal to walk natural ancestors and
        /// descendants.
        /// </summary>
        Func<Person, IEnumerable<Person>> getParents = item => item.NaturalParents;
        Func<Person, IEnumerable<Person>> getAuntsUncles = item => item.AuntsUncles;
        Func<Person, IEnumerable<Person>> getChildren = item => item.NaturalChildren;

        private Gender gender;
        private bool anyGender;
        private bool filterParents;
        private bool filterChildren;
        private bool filterSiblings;
        private bool filterSpouses;
        public Gender Gender
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return gender;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                gender = value;
            }
        }

        public bool AnyGender
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return anyGender;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                anyGender = value;
            }
        }

        public bool FilterParents
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return filterParents;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                filterParents = value;
            }
        }
        public bool FilterChildren
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return filterChildren;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                filterChildren = value;
            }
        }
        public bool FilterSiblings
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return filterSiblings;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                filterSiblings = value;
            }
        }
        public bool FilterSpouses
        {
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return filterSpouses;
            }
    	    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                filterSpouses = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool FilterCallback(object item)
        {
            // Non-Person items and a missing current person both reject the item.
            Person person = item as Person;
            Person current = Data.Instance.People.Current;

            if (person == null)
                return false;

            if (Data.Instance.People.Current == null)
                return false;

            // Casting to object forces reference equality, so the current person is never offered
            // as a candidate for itself.
            if ((object)current == (object)person)
                return false;

            // Each flag removes one kind of direct relation; these checks use Parents and
            // Children, while the deeper walk below uses NaturalParents and NaturalChildren.
            if (FilterSpouses && current.Spouses.Contains(person))
                return false;

            if (FilterParents && current.Parents.Contains(person))
                return false;

            if (FilterChildren && current.Children.Contains(person))
                return false;

            // With either flag set, every ancestor and every descendant reachable from the current
            // person is excluded, not just the immediate ones.
            if (FilterParents || FilterChildren)
            {
                IEnumerable<Person> ancestry = TreeHelper.DepthFirstTraversal<Person>(current, getParents);
                if (ancestry.Contains(person))
                    return false;

                IEnumerable<Person> descendents = TreeHelper.DepthFirstTraversal<Person>(current, getChildren);
                if (descendents.Contains(person))
                    return false;
            }

            // When AnyGender is true, gender is not checked at all and only the name is
            // matched.
            if (AnyGender)
                return Matches(person.PrimaryName.FullName);

            // An empty filter text lists every remaining person of the chosen Gender without a
            // name check.
            if (string.IsNullOrEmpty(FilterText))
                return person.Biology.Gender == Gender;

            // With text present, the person must have the chosen Gender and the full primary name
            // must match.
            if (person.Biology.Gender != Gender)
                return false;

            return Matches(person.PrimaryName.FullName);
        }
    }

    public class TaskFilter : Filter
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool FilterCallback(object item)
        {
            // Non-Task items are rejected.
            Task task = item as Task;

            if (task == null)
                return false;

            // Fields are tried in order and the first enabled one that matches returns true; a
            // null field fails Matches and the next one is tried.
            if (Properties.Settings.Default.Column_TaskSummary && Matches(task.TaskSummary))
                return true;

            if (Properties.Settings.Default.Column_TaskDescription && Matches(task.TaskDescription))
                return true;

            // Status and priority are matched against the text from EnumExtensions.LocalizedValue,
            // not the raw enum name.
            if (Properties.Settings.Default.Column_TaskStatus && Matches(EnumExtensions.LocalizedValue(task.TaskStatus)))
                return true;

            if (Properties.Settings.Default.Column_TaskPriority && Matches(EnumExtensions.LocalizedValue(task.TaskPriority)))
                return true;

            // Also the result when no column switch is enabled.
            return false;
        }
    }
}

/*
 * Models one couple and the descendants they share, starting from a husband and a spouse
 * relationship that supplies the wife and the story. Only the Id setter raises a change
 * notification. The descendant lists are rebuilt from the people's NaturalChildren and
 * NaturalParents every time they are read, and nothing is cached. Children is the base of the
 * other lists: GrandChildren builds on Children, and GreatGrandChildren builds on GrandChildren.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A husband and wife and their children.
    /// </summary>
    public class Family : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The family of a husband and the spouse his relationship points at.
        /// </summary>
        public Family(Person husband, SpouseRelationship relationship)
        {
            // The wife comes from the relationship's RelationTo, not from a parameter. Id joins
            // husband.Id and relationship.PersonId as text, so "P1" and "P7" give "P1P7".
            Husband = husband;
            Wife = relationship.RelationTo;
            SpouseRelationship = relationship;
            Id = husband.Id + relationship.PersonId;
        }

        #region Properties

        private string _id;
        [XmlAttribute]
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The notification is raised only when the value really changes. The other setters
                // raise none, so a change to Husband, Wife or SpouseRelationship is not announced.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        private Person husband;
        public Person Husband
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return husband;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                husband = value;
            }
        }

        private Person wife;
        public Person Wife
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wife;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wife = value;
            }
        }

        private SpouseRelationship _spouseRelationship;
        public SpouseRelationship SpouseRelationship
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _spouseRelationship;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _spouseRelationship = value;
            }
        }

        public string Story
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Story has no setter and no field of its own; it reads the note on the spouse
                // relationship.
                return SpouseRelationship.Note;
            }
        }

        public List<Person> AllPeople
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<Person> spouses = new List<Person> {this.Husband, this.Wife};
                // Union lists the children first and then the spouses, and it drops any repeated
                // person.
                return this.Children.Union(spouses).ToList();
            }
        }

        public List<Person> Children
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A child counts only if it lists both spouses as natural parents. The ?. and ??
                // operators turn a missing spouse into an empty sequence instead of a throw.
                IEnumerable<Person> huskidsInWifeskid = this.Husband?.NaturalChildren.Where(child => child.NaturalParents.Contains(this.Wife)) ?? Enumerable.Empty<Person>();
                IEnumerable<Person> wifekidsInHuskid = this.Wife?.NaturalChildren.Where(child => child.NaturalParents.Contains(this.Husband)) ?? Enumerable.Empty<Person>();

                // Example: the husband has natural children A and B, and the wife has B and C. If
                // only B lists both of them as natural parents, the result is [B], and Union keeps
                // B once even though both sides found it.
                return huskidsInWifeskid.Union(wifekidsInHuskid).ToList();
            }
        }

        public List<Person> GrandChildren
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Distinct drops a grandchild who is reached through two of this family's
                // children. Each read rebuilds Children first.
                return this.Children.SelectMany(child => child.NaturalChildren, (child, grandchild) => grandchild).Distinct().ToList();
            }
        }

        public List<Person> GreatGrandChildren
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This builds on GrandChildren, so each read recomputes three generations.
                return this.GrandChildren.SelectMany(grandchild => grandchild.NaturalChildren, (grandchild, greatGrandchild) => greatGrandchild).Distinct().ToList();
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable()]
    public class FactCollection : ObservableCollection<Fact>
    {
        private Fact _current;

        /// <summary>
        /// Raises both the property notification and CurrentChanged, and only when a different
        /// instance is assigned.
        /// </summary>
        public Fact Current
        {
            get { return _current; }
            set
            {
                if (_current != value)
                {
                    _current = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Current"));
                    OnCurrentChanged();
                };
            }

        }
        /// <summary>
        /// Keyed by Fact.Id and kept in step by Add, Clear, RebuildLookup and the item remove and
        /// replace overrides.
        /// </summary>
        private Dictionary<string, Fact> lookup;

        [XmlIgnore()]
        public bool HasCitations
        {
            get
            {
                // Null entries are skipped, so a collection holding nulls still answers instead of
                // throwing.
                return this.Where(delegate(Fact f) { return f != null; }).
                  Where(delegate(Fact f) { return (f.Citations.HasValidCitations); }).Any(); ;
            }
        }

        [XmlIgnore()]
        public int CitationCount
        {
            get
            {
                // Sums valid citations across non-null facts; an empty collection gives 0.
                return this.Where(delegate(Fact f) { return f != null; }).
                  Sum(delegate(Fact f) { return f.Citations.ValidCitationCount; });
            }
        }
        private bool cdirty = false;
        public bool IsDirty
        {
            get
            {
                return cdirty;
            }
            set
            {
                cdirty = value;
            }
        }
        /// <summary>
        /// Initiates a FactCollection instance.
        /// </summary>
        public FactCollection()
            : base()
        {
            lookup = new Dictionary<string, Fact>(20);
        }

        public event EventHandler<FactContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Marks the collection dirty before notifying, so handlers already see IsDirty as true.
        /// </summary>
        public void OnContentChanged()
        {
            this.IsDirty = true;

            if (this.ContentChanged != null)
            {
                this.ContentChanged(this, new FactContentChangedEventArgs(null));
            }
        }
        public void OnContentChanged(Fact newFact)
        {
            this.IsDirty = true;

            if (this.ContentChanged != null)
            {
                this.ContentChanged(this, new FactContentChangedEventArgs(newFact));
            }
        }
        public event EventHandler CurrentChanged;

        protected void OnCurrentChanged()
        {
            if (CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds default fact objects.
        /// </summary>
        public void AddDefaultFacts()
        {
            // Both defaults are primary facts; only death is flagged as not a living fact.
            IndividualFact birth = new IndividualFact();
            birth.IsPrimary = true;

            birth.Tag = FactData.TagBirth;

            IndividualFact death = new IndividualFact();
            death.IsPrimary = true;
            death.IsLivingFact = false;
            death.Tag = FactData.TagDeath;

            // Each Add also registers the fact's Id, so these defaults need distinct Ids or the
            // second add throws.
            Add(birth);

            Add(death);
        }
        /// <summary>
        /// Adds a Fact directly into the FactCollection
        /// </summary>
        /// <param name="factToAdd">The Fact to add</param>
        public void AddFact(Fact factToAdd)
        {
            // Skips an instance already in the list, but a different fact with the same Id still
            // makes the lookup add throw.
            if (!(this.Contains(factToAdd)))
                this.Add(factToAdd);
        }
        /// <summary>
        /// Finds a fact in the collection using its Id string.
        /// </summary>
        /// <param name="id">A fact ID string.</param>
        /// <returns>The Fact identified by ID, or null if the fact is not present.</returns>
        public Fact Find(string id)
        {
            // A null id throws here rather than returning null.
            if (lookup.ContainsKey(id))
            {
                return lookup[id];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Removes every Fact in the FactCollection and clears the lookup table.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            lookup.Clear();
        }
        /// <summary>
        /// Overrides Add to force the creation of an associated a lookup value.
        /// </summary>
        /// <param name="f">A Fact to be added</param>
        public new void Add(Fact f)
        {
            // The list add comes first, so if the lookup add throws on a null or duplicate Id the
            // fact stays in the list without a lookup entry.
            base.Add(f);
            lookup.Add(f.Id, f);
        }

        protected override void RemoveItem(int index)
        {
            Fact old = this[index];
            base.RemoveItem(index);
            RemoveFromLookup(old);
        }

        protected override void SetItem(int index, Fact item)
        {
            Fact old = this[index];
            base.SetItem(index, item);
            RemoveFromLookup(old);
            if ((item != null) && (item.Id != null) && (!lookup.ContainsKey(item.Id)))
            {
                lookup.Add(item.Id, item);
            }
        }

        private void RemoveFromLookup(Fact f)
        {
            Fact entry;
            if ((f != null) && (f.Id != null) && lookup.TryGetValue(f.Id, out entry) && (entry == f))
            {
                lookup.Remove(f.Id);
            }
        }

        /// <summary>
        /// Rebuild the lookup dictionary after changing the ID of a fact.
        /// </summary>
        public void RebuildLookup()
        {
            Fact fact;
            IEnumerator<Fact> iter;
            // Call after changing any fact's Id. Facts with a null Id are left out, and for
            // duplicate Ids the first one in list order wins.
            lookup.Clear();

            iter = this.GetEnumerator();
            try
            {
                while (iter.MoveNext())
                {
                    fact = iter.Current;
                    if ((fact.Id != null) && (!lookup.ContainsKey(fact.Id)))
                    {
                        lookup.Add(fact.Id, fact);
                    }
                } // while
            }
            finally
            {
                if (iter != null)
                {
                    iter.Dispose();
                }
            } // finally
        } // RebuildLookup
    }
}

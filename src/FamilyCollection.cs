namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// Keeps an id-keyed lookup alongside the list, so Add, Remove, Clear and RebuildLookup must
    /// keep the two in step.
    /// </summary>
    public class FamilyCollection : ObservableCollection<Family>
    {
        private Family _current;
        public Family Current
        {
            get
            {
                return _current;
            }
            set
            {
                // The object casts force reference comparison, so an equal but distinct family
                // still counts as a change.
                if ((object)_current != (object)value)
                {
                    _current = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Current)));
                    OnCurrentChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets if the collection has been modified since the data was last
        /// loaded or saved.
        /// </summary>
        public bool IsDirty { get; set; }

        public FamilyCollection()
        {
            lookup = new Dictionary<string, Family>(150);
        }

        public event EventHandler<FamilyContentChangedEventArgs> ContentChanged;
        public event EventHandler CurrentChanged;

        /// <summary>
        /// Marks the collection as needing to be saved.
        /// </summary>
        public void OnContentChanged()
        {
            IsDirty = true;
            if (ContentChanged != null)
                ContentChanged(this, new FamilyContentChangedEventArgs(null));
        }

        /// <summary>
        /// Marks the collection as needing to be saved.
        /// </summary>
        public void OnContentChanged(Family newFamily)
        {
            IsDirty = true;
            if (ContentChanged != null)
                ContentChanged(this, new FamilyContentChangedEventArgs(newFamily));
        }

        /// <summary>
        /// Raises the current changed event.
        /// </summary>
        protected void OnCurrentChanged()
        {
            if (CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Notify the collection that it's been reset.
        /// </summary>
        public void NotifyCollectionChangedReset()
        {
            NotifyCollectionChangedEventArgs newEvent = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(newEvent);
        }

        /// <summary>
        /// Add a new family to the collection.
        /// </summary>
        /// <param name="f"></param>
        public new void Add(Family f)
        {
            base.Add(f);
            // Dictionary.Add throws on a duplicate id, but the family has already been added to
            // the list by then.
            lookup.Add(f.Id, f);
        }

        /// <summary>
        /// Add a new family to the collection without updating the view.
        /// </summary>
        /// <param name="f"></param>
        public void AddWithoutUpdate(Family f)
        {
            _isAdding = true;
            // Insert rather than Add, since the hidden Add would put the family into the lookup a
            // second time.
            this.Insert(this.Count, f);
            lookup.Add(f.Id, f);
            _isAdding = false;
        }

        /// <summary>
        /// Add several families to the collection, then send a single reset to the view.
        /// </summary>
        /// <param name="families"></param>
        public void AddRangeWithoutUpdate(IEnumerable<Family> families)
        {
            _isAdding = true;
            // This calls the hidden Add, so the lookup is filled in too. A duplicate id stops the
            // loop with _isAdding still true, which silences later change notices.
            foreach (var family in families)
                this.Add(family);
            if (this.Count > 0)
                this.Current = this[0];
            _isAdding = false;
            // The base method is called because the override would drop the event whenever
            // _isAdding is set.
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Find a family by family id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Family Find(string id)
        {
            // Blank or whitespace ids return null instead of being looked up.
            if (String.IsNullOrWhiteSpace(id) == false && lookup.ContainsKey(id))
                return lookup[id];
            return null;
        }

        /// <summary>
        /// Removes a family from the collection. Updates the lookup
        /// table as well.
        /// </summary>
        /// <param name="f"></param>
        public new void Remove(Family f)
        {
            base.Remove(f);
            lookup.Remove(f.Id);
        }

        /// <summary>
        /// Clears the collection and the joining lookup table..
        /// </summary>
        new public void Clear()
        {
            // Dispose of any references. Bad things when references are left
            // over.
            foreach (Family f in this)
            {
                // Links between families are cut before the list is emptied, so no family keeps
                // references to people from the cleared data. The people lists are built at each
                // read from these three, so nothing else is held.
                f.Husband = null;
                f.Wife = null;
                f.SpouseRelationship = null;
            }
            base.Clear();
            lookup.Clear();
        }

        /// <summary>
        /// Rebuilds the lookup table in cases where objects are added directly
        /// to the collection.
        /// </summary>
        public void RebuildLookup()
        {
            lookup.Clear();
            foreach (Family f in this)
                lookup.Add(f.Id, f);
            return;
        }

        /// <summary>
        /// Sent when the collection of families changes, except when we don't want to 
        /// let the underlying controls know about it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Changes made during the bulk-add methods are not passed on, and the view relies on
            // the single Reset sent at the end.
            if (_isAdding == false)
                base.OnCollectionChanged(e);
        }

        private System.Collections.Generic.Dictionary<string, Family> lookup = null;
        private bool _isAdding = false;
    }
}

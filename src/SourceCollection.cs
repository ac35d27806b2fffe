using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// An observable collection of sources that has a smart Current property
    /// </summary>
    [Serializable()]
    public class SourceCollection : ObservableCollection<Source>
    {
        private Source _current;
        /// <summary>
        /// A smart pointer to the currently selected source
        /// </summary>
        public Source Current
        {
            get { return _current; }
            set
            {
                if (_current != value)
                {
                    _current = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Current"));
                    OnCurrentChanged();
                }
            }
        }

        /// <summary>
        /// A lookup dictionary used for quick access to sources by ID
        /// </summary>
        private Dictionary<string, Source> lookup;
        
        public SourceCollection() : base()
        {
            lookup = new Dictionary<string, Source>(100);
        }

        /// <summary>
        /// Indicates whether this collection has changed content since last save or not
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Indicates whether this collection has changed content since last save or not
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// An event of changes with the content of the sources, but not the number of sources
        /// </summary>
        public event EventHandler<SourceContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// An event that fires whenever the current selected source changes
        /// </summary>
        public event EventHandler CurrentChanged;

        /// <summary>
        /// Fires the ContentChanged event when some content in one or more of the sources have changed
        /// </summary>
        public void OnContentChanged()
        {
            IsDirty = true;
            if (ContentChanged != null)
            {
                ContentChanged(this, new SourceContentChangedEventArgs(null));
            }
        }

        protected void OnCurrentChanged()
        {
            if (CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a source to the collection
        /// </summary>
        /// <param name="s">The source to be added</param>
        public new void Add(Source s)
        {
            base.Add(s);
            lookup.Add(s.Id, s);
        }

        // This is required because the Add() method fires a Collection_Changed event that causes problems with performance and the WPF framework
        private bool _isAdding;
        /// <summary>
        /// Adds the sources of another source collection to this collection
        /// </summary>
        /// <param name="sources">The collection of sources to be added</param>
        internal void AddRangeWithoutUpdate(SourceCollection sources)
        {
            _isAdding = true;
            foreach (Source s in sources)
                Add(s);
            if (Count > 0)
                Current = this[0];
            _isAdding = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Finds the source with the given source ID
        /// </summary>
        /// <param name="id">The source ID to be found</param>
        /// <returns>The source with the given source ID or null if not found</returns>
        public Source Find(string id)
        {
            if (!String.IsNullOrWhiteSpace(id) && lookup.ContainsKey(id))
                return lookup[id];
            else
                return null;
        }

        /// <summary>
        /// Removes the source from the collection
        /// </summary>
        /// <param name="s">The source to be removed</param>
        public new void Remove(Source s)
        {
            base.Remove(s);
            lookup.Remove(s.Id);
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            lookup.Clear();
        }

        /// <summary>
        /// Rebuilds the internal lookup table
        /// </summary>
        public void RebuildLookup()
        {
            lookup.Clear();
            foreach (Source s in this)
                lookup.Add(s.Id, s);
        }

        // This is required because the Add() method fires a Collection_Changed event that causes problems with performance and the WPF framework

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_isAdding)
                base.OnCollectionChanged(e);
        }
    }

    /// <summary>
    /// Contains the event arguments for the source content changed event
    /// </summary>
    public sealed class SourceContentChangedEventArgs : EventArgs
    {
        public Source NewSource { get; private set; }
        public SourceContentChangedEventArgs(Source newSource)
        {
            NewSource = newSource;
        }
    }
}

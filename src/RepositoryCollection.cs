/*
 * Keeps an observable list of Repository objects alongside a dictionary from Id to repository, so
 * Find answers by Id without scanning the list. Add, Remove and Clear update both stores, and
 * RebuildLookup re-derives the dictionary from the list. It also tracks a Current selection with
 * its own CurrentChanged event and an IsDirty flag set by OnContentChanged. Its bulk load silences
 * per-item CollectionChanged events and raises a single Reset at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public class RepositoryCollection : ObservableCollection<Repository>
    {
        Repository _current;
        Dictionary<String, Repository> lookup;
        /// <summary>
        /// True only while AddRangeWithoutUpdate runs; while it is set, the OnCollectionChanged
        /// override drops collection events.
        /// </summary>
        bool _isAdding;

        public Repository Current
        {
            get
            {
                return _current;
            }
            set
            {
                // Reference comparison, so assigning the same repository again raises nothing;
                // PropertyChanged for Current fires before CurrentChanged.
                if (_current != value)
                {
                    _current = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Current"));
                    OnCurrentChanged();
                }
            }
        }

        public RepositoryCollection()
            : base()
        {
            lookup = new Dictionary<string, Repository>(100); // int capacity
        }

        private EventHandler<RepositoryContentChangedEventArgs> repositoryContentChanged;
        public event EventHandler<RepositoryContentChangedEventArgs> ContentChanged
        {
            add { repositoryContentChanged = (EventHandler<RepositoryContentChangedEventArgs>)Delegate.Combine(repositoryContentChanged, value); }
            remove { repositoryContentChanged = (EventHandler<RepositoryContentChangedEventArgs>)Delegate.Remove(repositoryContentChanged, value); }
        }

        public void OnContentChanged()
        {
            // Any content change marks the collection dirty before listeners run; nothing in this
            // class resets IsDirty.
            IsDirty = true;
            if (repositoryContentChanged != null)
            {
                // Handlers receive args whose NewRepository is null.
                repositoryContentChanged(this, new RepositoryContentChangedEventArgs(null));
            }
        }

        // "variable event handler" pattern (the handler gets copied into a local variable so we don't have to lock on an object)
        private EventHandler currentChanged;
        public event EventHandler CurrentChanged
        {
            add
            {
                EventHandler eventHandler = currentChanged;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler combined = (EventHandler)Delegate.Combine(comparand, value);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // the value that was read; otherwise it returns the newer value and the loop
                    // retries with it.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref currentChanged, combined, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                EventHandler eventHandler = currentChanged;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler removed = (EventHandler)Delegate.Remove(comparand, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref currentChanged, removed, comparand);
                } while (eventHandler != comparand);
            }
        }

        protected void OnCurrentChanged()
        {
            if (currentChanged != null)
            {
                currentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These methods hide the base members rather than override them, so only calls made
        /// through a RepositoryCollection reference update lookup; Dictionary.Add throws if another
        /// repository already has this Id.
        /// </summary>
        public new void Add(Repository r)
        {
            base.Add(r);
            lookup.Add(r.Id, r);
        }

        internal void AddRangeWithoutUpdate(RepositoryCollection repositories)
        {
            _isAdding = true;

            // suppress CollectionChanged event from Add()
            NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            foreach (Repository r in repositories)
            {
                // Items are appended to whatever the collection already holds; nothing is cleared
                // first.
                Add(r);
            }
            if (Count > 0)
            {
                // Current becomes the first item of the whole collection, not necessarily the
                // first one added; its PropertyChanged and CurrentChanged still fire because only
                // collection events are suppressed.
                Current = this[0];
            }

            _isAdding = false;

            // The flag is cleared first, or the override would swallow this single Reset as well.
            OnCollectionChanged(e);
        }

        public Repository Find(String id)
        {
            // Null, empty or whitespace ids return null without touching the dictionary; an
            // unknown id also returns null.
            if (String.IsNullOrWhiteSpace(id))
                return null;

            if (lookup.ContainsKey(id))
            {
                return lookup[id];
            }
            else
            {
                return null;
            }
        }

        public new void Remove(Repository r)
        {
            base.Remove(r);
            // The key removed is the repository's current Id, and Current is left unchanged even
            // when it is the removed item.
            lookup.Remove(r.Id);
        }

        public new void Clear()
        {
            base.Clear();
            lookup.Clear();
        }

        public void RebuildLookup()
        {
            // Refills from list order; if two items share an Id, Dictionary.Add throws partway and
            // leaves lookup only partly filled.
            lookup.Clear();
            foreach (Repository r in this)
            {
                lookup.Add(r.Id, r);
            }
        }

        public bool IsDirty { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only collection events are gated here; the Count and indexer property notifications
            // that ObservableCollection raises on insert still go out during a bulk add.
            if (!_isAdding)
            {
                base.OnCollectionChanged(e);
            }
        }
    }

    public sealed class RepositoryContentChangedEventArgs : EventArgs
    {
        Repository newRepository;

        public Repository NewRepository
        {
            get { return newRepository; }
            // The private setter means the value is fixed once the constructor sets it.
            private set { newRepository = value; }
        }

        public RepositoryContentChangedEventArgs(Repository newRepository)
        {
            this.NewRepository = newRepository;
        }
    }
}

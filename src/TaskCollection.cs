/*
 * Keeps an observable list of tasks together with a dictionary keyed by each task's Id, so Find is
 * a hash lookup instead of a scan. Add, Remove and Clear update both stores, and RebuildLookup
 * refills the dictionary from the list. The class also tracks a selected Current task and a dirty
 * flag, each with its own change event.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public class TaskCollection : ObservableCollection<Task>
    {
        private Task _current;
        private Dictionary<string, Task> lookup; //speeds up Find() dramatically!
        private bool _isAdding;

        #region Event

        public event EventHandler<TaskContentChangedEventArgs> ContentChanged;

        public event EventHandler CurrentChanged;

        public Task Current
        {
            get { return this._current; }
            set
            {
                // Only a change of reference raises PropertyChanged and CurrentChanged; assigning
                // the same task again does nothing.
                if(_current != value)
                {
                    this._current = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Current)));
                    OnCurrentChanged();
                }
            }
        }

        public bool IsDirty { get; set; }
        #endregion Event

        #region Consructor

        public TaskCollection()
        {
            lookup = new Dictionary<string, Task>(100);
        }
        /// <summary>
        /// Marks the collection dirty before notifying, and the event always carries a null
        /// NewTask.
        /// </summary>
        public void OnContentChanged()
        {
            IsDirty = true;
            if(ContentChanged != null)
                ContentChanged(this, new TaskContentChangedEventArgs(null));
        }
        protected void OnCurrentChanged()
        {
            if(CurrentChanged != null)
                CurrentChanged(this, EventArgs.Empty);
        }
        #endregion Constructor

        #region Task Collection Operations

        public new void Add(Task t)
        {
            base.Add(t);
            // Dictionary.Add throws if another task already uses this Id.
            lookup.Add(t.Id, t); 
        }
        internal void AddRangeWithoutUpdate(TaskCollection tasks)
        {
            // While this flag is set, the OnCollectionChanged override drops each per-item
            // notification; the single Reset raised afterwards tells listeners to reread the whole
            // list.
            _isAdding = true;
            foreach (Task task in tasks)
            {
                Add(task);    
            }
            if(Count > 0) 
                Current = this[0];
            _isAdding = false;

            NotifyCollectionChangedEventArgs reset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(reset);
        }
        public Task Find(string id)
        {
            // A null, whitespace or unknown id returns null rather than throwing.
            if(!String.IsNullOrWhiteSpace(id) && lookup.ContainsKey(id))
                return lookup[id];
            return null;
        }
        public new void Remove(Task t)
        {
            base.Remove(t);
            lookup.Remove(t.Id);
        }
        public new void Clear()
        {
            base.Clear();
            lookup.Clear();
        }
        /// <summary>
        /// Calls made through the base type bypass these hiding methods, so items added that way
        /// reach the list but not the dictionary until this runs.
        /// </summary>
        public void RebuildLookup()
        {
            lookup.Clear();
            foreach (Task task in this)
            {
                lookup.Add(task.Id, task); 
            }
        }
        #endregion Task Collection Operations

        #region Observable Collection Operations
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if(!_isAdding)
                base.OnCollectionChanged(e);
        }
        #endregion Observable Collection Operations
    }
}

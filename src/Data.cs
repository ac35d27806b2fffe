namespace Telvozo.MyFamilyTree
{
    /// <summary>Holds the family data shared across the application.</summary>
    internal sealed class Data
    {
        /// <summary>Private variable to hold the instance.</summary>
        private static Data _instance;

        /// <summary>Event to be raised when the file has been loaded.</summary>
        private System.EventHandler _FileLoaded;

        /// <summary>Event to be raised when the file has been closed.</summary>
        private System.EventHandler _FileClosed;

        /// <summary>Gets the collection of family collection items.</summary>
        public DataCollection Family { get; private set; }

        /// <summary>Gets the collection of people.</summary>
        /// <value>The collection of people.</value>
        public PeopleCollection People
        {
            // Reads through Family each time, so callers see whatever Family holds now.
            get { return this.Family.PeopleCollection; }
        }

        /// <summary>Gets the collection of families.</summary>
        /// <value>The collection of families.</value>
        public FamilyCollection Families
        {
            get { return this.Family.FamilyCollection; }
        }

        /// <summary>Gets the collection of sources.</summary>
        /// <value>The collection of sources.</value>
        public SourceCollection Sources
        {
            get { return this.Family.SourceCollection; }
        }

        /// <summary>Gets the collection of repositories.</summary>
        /// <value>The collection of repositories.</value>
        public RepositoryCollection Repositories
        {
            get { return this.Family.RepositoryCollection; }
        }

        /// <summary>Gets the collection of tasks.</summary>
        /// <value>The collection of tasks.</value>
        public TaskCollection Tasks
        {
            get { return this.Family.TaskCollection; }
        }

        /// <summary>Gets the singleton instance of the Data class.</summary>
        /// <value>The instance.</value>
        public static Data Instance
        {
            // Created on first access, so the collections exist before any caller reads them.
            get { return _instance ?? (_instance = new Data()); }
        }

        /// <summary>Prevents a default instance of the <see cref="Data" /> class from being created
        /// .</summary>
        private Data()
        {
            // Every collection accessor below goes through this object, so it must be set before
            // any of them is used.
            this.Family = new DataCollection();
        }

        /// <summary>Occurs when file is loaded.</summary>
        public event System.EventHandler FileLoaded
        {
            add
            {
                var handler = _FileLoaded;
                while (true)
                {
                    var handler2 = handler;
                    // Delegates are immutable, so combining builds a new list; when the field is
                    // null the result is just the added handler.
                    var handler3 = handler2 + value;
                    // Swap in the combined delegate only if the field still holds the one read; if
                    // another thread changed it meanwhile, the returned value differs and the loop
                    // retries with it, so no concurrent subscription is lost.
                    handler = System.Threading.Interlocked.CompareExchange(ref _FileLoaded, handler3, handler2);
                    if (handler == handler2)
                    {
                        break;
                    }
                }
            }
            remove
            {
                var handler = _FileLoaded;
                while (true)
                {
                    var handler2 = handler;
                    // Removing the last handler yields null, which leaves the event with no
                    // subscribers; removing a handler that is not present leaves the list
                    // unchanged.
                    var handler3 = handler2 - value;
                    // Same retry rule as subscribing: the field is replaced only if no other
                    // thread updated it since it was read.
                    handler = System.Threading.Interlocked.CompareExchange(ref _FileLoaded, handler3, handler2);
                    if (handler == handler2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>Raises the <see cref="E:FileLoaded" /> event.</summary>
        public void OnFileLoaded()
        {
            // With no subscribers the delegate field is null and invoking it would throw, so
            // raising is skipped.
            if (this._FileLoaded != null)
            {
                // Handlers receive this store as sender and no extra data.
                this._FileLoaded(this, System.EventArgs.Empty);
            }
        }

        /// <summary>Occurs when the file is closed.</summary>
        public event System.EventHandler FileClosed
        {
            add
            {
                var handler = _FileClosed;
                while (true)
                {
                    var handler2 = handler;
                    var handler3 = handler2 + value;
                    // Same compare-and-retry scheme as FileLoaded, kept separately for the closed
                    // event.
                    handler = System.Threading.Interlocked.CompareExchange(ref _FileClosed, handler3, handler2);
                    if (handler == handler2)
                    {
                        break;
                    }
                }
            }
            remove
            {
                var handler = _FileClosed;
                while (true)
                {
                    var handler2 = handler;
                    var handler3 = handler2 - value;
                    handler = System.Threading.Interlocked.CompareExchange(ref _FileClosed, handler3, handler2);
                    if (handler == handler2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>Raises the <see cref="E:FileClosed" /> event.</summary>
        public void OnFileClosed()
        {
            if (this._FileClosed != null)
            {
                this._FileClosed(this, System.EventArgs.Empty);
            }
        }
    }
}

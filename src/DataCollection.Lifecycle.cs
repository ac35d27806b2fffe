namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    #region DataCollection

    public partial class DataCollection : NotifyPropertyChangedBase, IDisposable
    {
        #region Public Methods and Operators

        /// <summary>Resets the data.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetDataCollection()
        {
            // Clear zeroes the password characters before Dispose frees the protected buffer. A
            // fresh, empty SecureString replaces it so ComparePasswords and Dispose never touch a
            // disposed instance after a reset.
            this._password.Clear();
            this._password.Dispose();
            this._password = new SecureString();

            this._peopleCollection.Clear();
            this._repositoryCollection.Clear();
            this._taskCollection.Clear();
            this._sourceCollection.Clear();
            // The merge collection is reset through its own method rather than cleared, so any
            // state it keeps besides its items is reset too.
            this._mergeCollection.ResetMergeCollection();
            this.PeopleCollection.Clear();
            this.RepositoryCollection.Clear();
            this.TaskCollection.Clear();
            this.SourceCollection.Clear();
            this.MergeCollection.ResetMergeCollection();
            this.PhotoCollection.Clear();
            this.AttachmentCollection.Clear();
            this.AudioVideoCollection.Clear();
            // New FileProperties, Author and FamilyProperties objects replace the old ones, so any
            // data a listener still holds from the closed family is never changed. Their
            // OnContentChanged calls further down must target these new instances.
            this.FileProperties = new FileProperties();
            this.Author = new Author();
            this.FamilyProperties = new FamilyProperties();
            // A null file name and family id mean no file is associated with the data until a
            // family is saved or loaded.
            this.FullyQualifiedFileName = null;
            this.FamilyId = null;

            // Temporary data is removed only after the file name and family id have been cleared.
            FoldersManager.CleanUpTemporaryData();

            // The dirty flags are reset after the collections are emptied and the new file details
            // are assigned. If they were reset earlier, the clearing itself could leave the
            // freshly reset family marked as modified.
            this.PeopleCollection.IsDirty = false;
            this.SourceCollection.IsDirty = false;
            this.RepositoryCollection.IsDirty = false;
            this.TaskCollection.IsDirty = false;
            // Content-changed notifications come only after every collection is empty and every
            // flag is reset. Listeners therefore see one consistent, blank family, not a
            // half-cleared one.
            this.PeopleCollection.OnContentChanged();
            this.SourceCollection.OnContentChanged();
            this.RepositoryCollection.OnContentChanged();
            this.TaskCollection.OnContentChanged();
            this.FileProperties.OnContentChanged();
            this.FamilyProperties.OnContentChanged();
            this.Author.OnContentChanged();

            // Raised last, once all data is cleared and per-collection notifications are sent.
            // Handlers can rely on the store already being in its new-family state.
            this.OnNewFamilyLoaded();

            // The ThreadStart delegate is created on the first reset only and kept in cff. Later
            // resets pass the same delegate to the dispatcher instead of allocating a new one each
            // time.
            if (cff == null)
            {
                cff = new ThreadStart(GarbageCollect);
            }

            // Queues the collection at ApplicationIdle so it runs only after the dispatcher has
            // handled the pending layout, render and input work raised by the change notifications
            // above. BeginInvoke returns at once, so the reset finishes before any collection
            // starts.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, cff);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new background worker, hooks up the given handlers and starts it.
        /// </summary>
        /// <param name="doWork">Task to be performed in the background.</param>
        /// <param name="workCompleted">Handler that runs when the background task has completed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateProgress(BackgroundWorker worker, string message, int percent)
        {
            // Only a worker that is still running and reports progress can pass the message on.
            if (worker != null && worker.IsBusy && worker.WorkerReportsProgress)
            {
                worker.ReportProgress(percent, message);
            }
        }

        private void EngageWorker(DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted)
        {
            // Each call replaces _worker with a new BackgroundWorker. Dispose only disposes the
            // most recent one.
            this._worker = new BackgroundWorker();
            this._worker.DoWork += doWork;
            // The completion handler is optional. When it is null, no RunWorkerCompleted
            // subscription is made and the work simply ends.
            if (workCompleted != null)
            {
                this._worker.RunWorkerCompleted += workCompleted;
            }

            // RunWorkerAsync runs doWork on a thread-pool thread. If the handler is attached,
            // RunWorkerCompleted is raised through the synchronization context captured at this
            // call, which is the UI thread when started from WPF code.
            this._worker.RunWorkerAsync();
        }

        /// <summary>Compares the passwords.</summary>
        /// <param name="secureString">The secure string.</param>
        /// <returns>Value indicating whether the password is the same.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ComparePasswords(SecureString secureString)
        {
            // The comparison is done on two SecureString instances, so the password is not turned
            // into an ordinary string here. The stored password is empty right after a reset.
            return FileEncryption.ArePasswordsEqual(secureString, this._password);
        }

        #endregion

        #region New family event

        /// <summary>Occurs when a new file is loaded.</summary>
        public event EventHandler<DataContentChangedEventArgs> NewFamilyLoaded
        {
            // The explicit add and remove accessors keep subscribers in the ccz field, which
            // OnNewFamilyLoaded reads.
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                this.ccz += value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                this.ccz -= value;
            }
        }

        /// <summary>Fires off the "new family loaded" event handler, if there is one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnNewFamilyLoaded()
        {
            // The handler is copied to a local first. This keeps a subscriber removed on another
            // thread between the null check and the call from causing a NullReferenceException.
            EventHandler<DataContentChangedEventArgs> handler = this.ccz;

            if (handler != null)
            {
                // A null payload is passed because a new family has no single changed item to
                // report.
                handler(this, new DataContentChangedEventArgs(null));
            }
        }
        #endregion

        #region Implementation of IDisposable

        /// <summary>Releases unmanaged and - optionally - managed resources.</summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // Managed members are released only when called from Dispose(). A finalizer-path call
            // with false touches neither the worker nor the password.
            if (disposing)
            {
                ((IDisposable)this._worker).Dispose();
                this._password.Dispose();
            }
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed because Dispose has already released what a finalizer
            // would handle.
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #region Static

        #region Methods

        /// <summary>Determines whether the specified duplicate is duplicate.</summary>
        /// <param name="duplicate">The duplicate.</param>
        /// <returns><c>true</c> if the specified duplicate is duplicate; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsDuplicate(DuplicatePersonPair duplicate)
        {
            // A pair counts as a duplicate only when both sides are present. A pair with either
            // side null is treated as unmatched.
            return duplicate.OldPerson != null && duplicate.NewPerson != null;
        }

        /// <summary>Gets the task descr.</summary>
        /// <param name="task">The task.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetTaskDescr(Task task)
        {
            return task.TaskDescription;
        }

        /// <summary>Gets the old task.</summary>
        /// <param name="oldTask">The old task.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetOldTask(Task oldTask)
        {
            return oldTask.TaskDescription;
        }

        /// <summary>Gets the select task.</summary>
        /// <param name="task">The task.</param>
        /// <param name="oldTask">The old task.</param>
        /// <returns>Telvozo.MyFamilyTree.Task.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task GetSelectTask(Task task, Task oldTask)
        {
            // Only the first task of the pair is returned, and oldTask is dropped.
            return task;
        }

        /// <summary>Gets the select many task.</summary>
        /// <param name="task">The task.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Task&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<Task> GetSelectManyTask(Task task)
        {
            // The input task is ignored. Every task is paired with the whole current
            // TaskCollection, so the cross join grows as the product of the two set sizes.
            return this.TaskCollection;
        }

        /// <summary>Gets the where and select task.</summary>
        /// <param name="task">The task.</param>
        /// <param name="oldTask">The old task.</param>
        /// <returns>The pair of tasks.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WhereAndSelectTask GetWhereAndSelectTask(Task task, Task oldTask)
        {
            return new WhereAndSelectTask(task, oldTask);
        }

        /// <summary>Determines whether both tasks have the same id but a different description.</summary>
        /// <param name="a">The pair of tasks.</param>
        /// <returns><c>true</c> if the ids match and the descriptions differ; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSaTask(WhereAndSelectTask a)
        {
            // Matches the same task id carried with a different description, that is, a task whose
            // text changed between the two sets. A task with an equal id and equal text, or with
            // different ids, is not selected.
            return a.task.Id == a.oldTask.Id && a.task.TaskDescription != a.oldTask.TaskDescription;
        }

        /// <summary>Gets the task.</summary>
        /// <param name="a">The pair of tasks.</param>
        /// <returns>Telvozo.MyFamilyTree.Task.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task GetTask(WhereAndSelectTask a)
        {
            return a.task;
        }

        /// <summary>Gets the title.</summary>
        /// <param name="repository">The repository.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetTitle(Repository repository)
        {
            return repository.Title;
        }

        /// <summary>Gets the old title.</summary>
        /// <param name="oldRepository">The old repository.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetOldTitle(Repository oldRepository)
        {
            return oldRepository.Title;
        }

        /// <summary>Gets the select repository.</summary>
        /// <param name="repository">The repository.</param>
        /// <param name="oldRepository">The old repository.</param>
        /// <returns>DuplicateRepositoryPair.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DuplicateRepositoryPair GetSelectRepository(
            Repository repository,
            Repository oldRepository)
        {
            // The argument order is reversed here: the first parameter becomes NewRepository and
            // the second OldRepository.
            DuplicateRepositoryPair duplicatePair = new DuplicateRepositoryPair { OldRepository = oldRepository, NewRepository = repository };

            return duplicatePair;
        }

        /// <summary>Gets the select many repository.</summary>
        /// <param name="repository">The repository.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Repository&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<Repository> GetSelectManyRepository(Repository repository)
        {
            // The input repository is ignored, and each one is paired with every repository in
            // RepositoryCollection.
            return this.RepositoryCollection;
        }

        /// <summary>Gets the where and select repository.</summary>
        /// <param name="repository">The repository.</param>
        /// <param name="oldRepository">The old repository.</param>
        /// <returns>The pair of repositories.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WhereAndSelectRepository GetWhereAndSelectRepository(
            Repository repository,
            Repository oldRepository)
        {
            return new WhereAndSelectRepository(repository, oldRepository);
        }

        /// <summary>Determines whether both repositories have the same id but a different title.</summary>
        /// <param name="a">The pair of repositories.</param>
        /// <returns><c>true</c> if the ids match and the titles differ; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSaRepository(WhereAndSelectRepository a)
        {
            // Selects repositories whose id matches but whose title differs. Equal title and equal
            // id is not treated as a change.
            return a.repository.Id == a.oldRepository.Id && a.repository.Title != a.oldRepository.Title;
        }

        /// <summary>Gets the repository.</summary>
        /// <param name="a">The pair of repositories.</param>
        /// <returns>Telvozo.MyFamilyTree.Repository.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Repository GetRepository(WhereAndSelectRepository a)
        {
            return a.repository;
        }

        /// <summary>Gets the title.</summary>
        /// <param name="source">The source.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetTitle(Source source)
        {
            return source.Title;
        }

        /// <summary>Gets the old title.</summary>
        /// <param name="oldSource">The old source.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetOldTitle(Source oldSource)
        {
            return oldSource.Title;
        }

        /// <summary>Gets the select source.</summary>
        /// <param name="source">The source.</param>
        /// <param name="oldSource">The old source.</param>
        /// <returns>DuplicateSourcePair.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DuplicateSourcePair GetSelectSource(Source source, Source oldSource)
        {
            // The first parameter becomes NewSource and the second OldSource.
            DuplicateSourcePair duplicatePair = new DuplicateSourcePair { OldSource = oldSource, NewSource = source };

            return duplicatePair;
        }

        /// <summary>Gets the select many source.</summary>
        /// <param name="source">The source.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Source&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<Source> GetSelectManySource(Source source)
        {
            // The input source is ignored, and each one is paired with every source in
            // SourceCollection.
            return this.SourceCollection;
        }

        /// <summary>Gets the where and select source.</summary>
        /// <param name="source">The source.</param>
        /// <param name="oldSource">The old source.</param>
        /// <returns>The pair of sources.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WhereAndSelectSource GetWhereAndSelectSource(Source source, Source oldSource)
        {
            return new WhereAndSelectSource(source, oldSource);
        }

        /// <summary>Determines whether both sources have the same id but a different title.</summary>
        /// <param name="a">The pair of sources.</param>
        /// <returns><c>true</c> if the ids match and the titles differ; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSaSource(WhereAndSelectSource a)
        {
            // Selects sources whose id matches but whose title differs. Two sources with the same
            // id and title are not selected.
            return a.source.Id == a.oldSource.Id && a.source.Title != a.oldSource.Title;
        }

        /// <summary>Gets the source.</summary>
        /// <param name="a">The pair of sources.</param>
        /// <returns>Telvozo.MyFamilyTree.Source.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Source GetSource(WhereAndSelectSource a)
        {
            return a.source;
        }

        /// <summary>Determines whether the specified person has story.</summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if the specified person has story; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PersonHasStory(Person person)
        {
            return person.HasStory;
        }

        /// <summary>Determines whether the story of the specified person is not a web page.</summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if the story is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PersonHasStoryHasStory(Person person)
        {
            // Web-page stories are excluded, so only local story files pass. Person.Story must be
            // non-null, which holds when the HasStory filter has been applied first.
            return !person.Story.AbsolutePath.IsWebPage();
        }

        /// <summary>Gets the story_ absolute path.</summary>
        /// <param name="person">The person.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetAP1Story(Person person)
        {
            return person.Story.AbsolutePath;
        }

        /// <summary>Determines whether the specified person has story.</summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if the specified person has story; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PersonHasStory2(Person person)
        {
            return person.HasStory;
        }

        /// <summary>Determines whether the story of the specified person is not a web page.</summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if the story is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PersonHasStory2HasStory(Person person)
        {
            return !person.Story.AbsolutePath.IsWebPage();
        }

        /// <summary>Gets the story_ absolute path.</summary>
        /// <param name="person">The person.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetAP2Story(Person person)
        {
            string file = person.Story.AbsolutePath;
            // Returns the last four characters of the story path, for example "story.rtf" gives
            // ".rtf". The path must be at least four characters long, or Substring throws
            // ArgumentOutOfRangeException. The result includes the dot only for three-letter
            // extensions.
            string ext = file.Substring(file.Length - 4, 4);

            return ext;
        }

        /// <summary>Determines whether the specified person is living.</summary>
        /// <param name="person">The person.</param>
        /// <returns><c>true</c> if the specified person is living; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PersonIsLiving(Person person)
        {
            return person.IsLiving;
        }

        /// <summary>Gets the relationships.</summary>
        /// <param name="person">The person.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Relationship&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Relationship> GetRelationships(Person person)
        {
            return person.Relationships;
        }

        /// <summary>Gets the photos.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Photo&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Photo> GetPhotos(Person p)
        {
            return p.Photos;
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhoto(Photo photo)
        {
            // Media whose relative path is a web page are filtered out, leaving only files stored
            // with the family.
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhotoRelativePath(Photo photo)
        {
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the photos.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Photo&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Photo> GetPhotos2(Person p)
        {
            return p.Photos;
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhoto2(Photo photo)
        {
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPhotoRelativePath(Photo photo)
        {
            return photo.RelativePath;
        }

        /// <summary>Gets the photos.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Photo&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Photo> GetPhotos3(Person p)
        {
            return p.Photos;
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhoto5(Photo photo)
        {
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the original file name.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPhotos(Photo photo)
        {
            return photo.OriginalFileName;
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhoto3(Photo photo)
        {
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRelativePath(Photo photo)
        {
            return photo.RelativePath;
        }

        /// <summary>Determines whether the specified photo is not a web page.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns><c>true</c> if the specified photo is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantPhoto4(Photo photo)
        {
            return !photo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the original file name.</summary>
        /// <param name="photo">The photo.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetOriginalFileName(Photo photo)
        {
            return photo.OriginalFileName;
        }

        /// <summary>Gets the attachments.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Attachment&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Attachment> GetAttachments(Person p)
        {
            return p.Attachments;
        }

        /// <summary>Determines whether the specified attachment is not a web page.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns><c>true</c> if the specified attachment is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAttachment(Attachment attachment)
        {
            return !attachment.RelativePath.IsWebPage();
        }

        /// <summary>Determines whether the specified attachment is not a web page.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns><c>true</c> if the specified attachment is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAttachmentRelativePath(Attachment attachment)
        {
            return !attachment.RelativePath.IsWebPage();
        }

        /// <summary>Gets the attachments.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.Attachment&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Attachment> GetAttachments2(Person p)
        {
            return p.Attachments;
        }

        /// <summary>Determines whether the specified attachment is not a web page.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns><c>true</c> if the specified attachment is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAttachment2(Attachment attachment)
        {
            return !attachment.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRelativePath(Attachment attachment)
        {
            return attachment.RelativePath;
        }

        /// <summary>Determines whether the specified attachment is not a web page.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns><c>true</c> if the specified attachment is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAttachment3(Attachment attachment)
        {
            return !attachment.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="attachment">The attachment.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRelativePath2(Attachment attachment)
        {
            return attachment.RelativePath;
        }

        /// <summary>Gets the audio videos.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.AudioVideo&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<AudioVideo> GetAudioVideos(Person p)
        {
            return p.AudioVideo;
        }

        /// <summary>Determines whether the specified audio video is not a web page.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns><c>true</c> if the specified audio video is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAudioVideo(AudioVideo audioVideo)
        {
            return !audioVideo.RelativePath.IsWebPage();
        }

        /// <summary>Determines whether the specified audio video is not a web page.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns><c>true</c> if the specified audio video is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAudioVideoRelativePath(AudioVideo audioVideo)
        {
            return !audioVideo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the audio videos.</summary>
        /// <param name="p">The p.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;Telvozo.MyFamilyTree.AudioVideo&gt;.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<AudioVideo> GetAudioVideos2(Person p)
        {
            return p.AudioVideo;
        }

        /// <summary>Determines whether the specified audio video is not a web page.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns><c>true</c> if the specified audio video is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAudioVideo2(AudioVideo audioVideo)
        {
            return !audioVideo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRelativePath(AudioVideo audioVideo)
        {
            return audioVideo.RelativePath;
        }

        /// <summary>Determines whether the specified audio video is not a web page.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns><c>true</c> if the specified audio video is not a web page; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsExtantAudioVideo3(AudioVideo audioVideo)
        {
            return !audioVideo.RelativePath.IsWebPage();
        }

        /// <summary>Gets the relative path.</summary>
        /// <param name="audioVideo">The audio video.</param>
        /// <returns>System.String.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRelativePath2(AudioVideo audioVideo)
        {
            return audioVideo.RelativePath;
        }

        /// <summary>Forces a full garbage collection, waiting for pending finalizers in between.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GarbageCollect()
        {
            // The first forced full collection finds unreachable objects, and those with
            // finalizers are queued rather than freed. WaitForPendingFinalizers then blocks until
            // their finalizers have run. The second collection reclaims the memory those finalized
            // objects still held. Dropping either step leaves finalizable objects alive until some
            // later collection.
            GC.Collect(2, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
            GC.Collect(2, GCCollectionMode.Forced);
        }

        #endregion
        #endregion
    }

    #endregion
}

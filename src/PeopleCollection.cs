namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// The people of the family, with the selected person and an id-keyed lookup. The lookup is
    /// kept in step by the item overrides, so every way of adding or removing updates it.
    /// </summary>
    [Serializable]
    public class PeopleCollection : ObservableCollection<Person>
    {
        private Person _current;
        public Person Current
        {
            get
            {
                return _current;
            }
            set
            {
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

        public PeopleCollection()
        {
            lookup = new Dictionary<string, Person>(150);
        }

        public event EventHandler<PersonContentChangedEventArgs> ContentChanged;
        public event EventHandler CurrentChanged;

        /// <summary>
        /// Raised when the last person has been deleted.
        /// </summary>
        public event EventHandler EveryoneDeleted;

        /// <summary>
        /// Marks the collection as needing to be saved.
        /// </summary>
        public void OnContentChanged()
        {
            IsDirty = true;
            if (ContentChanged != null)
                ContentChanged(this, new PersonContentChangedEventArgs(null));
        }

        /// <summary>
        /// Marks the collection as needing to be saved.
        /// </summary>
        public void OnContentChanged(Person newPerson)
        {
            IsDirty = true;
            if (ContentChanged != null)
                ContentChanged(this, new PersonContentChangedEventArgs(newPerson));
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
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Add a new person to the collection without updating the view.
        /// </summary>
        public void AddWithoutUpdate(Person person)
        {
            _isAdding = true;
            this.Add(person);
            _isAdding = false;
        }

        /// <summary>
        /// Add several people to the collection, then send a single reset to the view.
        /// </summary>
        public void AddRangeWithoutUpdate(IEnumerable<Person> people)
        {
            _isAdding = true;
            foreach (var person in people)
                this.Add(person);
            if (this.Count > 0)
                this.Current = this[0];
            _isAdding = false;
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Find a person by id.
        /// </summary>
        public Person Find(string id)
        {
            if (String.IsNullOrWhiteSpace(id) == false && lookup.ContainsKey(id))
                return lookup[id];
            return null;
        }

        /// <summary>
        /// Rebuilds the lookup table, for instance after ids have changed.
        /// </summary>
        public void RebuildLookup()
        {
            lookup.Clear();
            foreach (Person p in this)
                if (p.Id != null && !lookup.ContainsKey(p.Id))
                    lookup.Add(p.Id, p);
        }

        /// <summary>
        /// Numbers the separate trees of the family: people joined by any chain of relationships
        /// get the same Tree number, counted from 1.
        /// </summary>
        public void RebuildTrees()
        {
            foreach (Person p in this)
                p.Tree = 0;

            int tree = 0;
            foreach (Person p in this)
            {
                if (p.Tree != 0)
                    continue;
                tree++;
                var stack = new Stack<Person>();
                p.Tree = tree;
                stack.Push(p);
                while (stack.Count > 0)
                    foreach (Person relative in stack.Pop().ImmediateRelatives)
                        if (relative != null && relative.Tree != tree)
                        {
                            relative.Tree = tree;
                            stack.Push(relative);
                        }
            }
        }

        /// <summary>
        /// Links parent and child both ways with the given modifier and adds the child to the
        /// collection. An existing link takes the new modifier.
        /// </summary>
        public void AddChild(Person parent, Person child, ParentChildModifier modifier)
        {
            var childRelationship = parent.GetParentChildRelationship(child);
            if (childRelationship == null)
                parent.Relationships.Add(new ChildRelationship { RelationTo = child, RelationshipType = RelationshipType.Child, ParentChildModifier = modifier });
            else
                childRelationship.ParentChildModifier = modifier;

            var parentRelationship = child.ParentRelationships.FirstOrDefault(r => r.RelationTo.Equals(parent));
            if (parentRelationship == null)
                child.Relationships.Add(new ParentRelationship { RelationTo = parent, RelationshipType = RelationshipType.Parent, ParentChildModifier = modifier });
            else
                parentRelationship.ParentChildModifier = modifier;

            if (!this.Contains(child))
                this.Add(child);
        }

        /// <summary>
        /// Links two people as siblings both ways.
        /// </summary>
        public void AddSibling(Person person, Person sibling)
        {
            if (person.Equals(sibling))
                return;
            if (!person.Siblings.Contains(sibling))
                person.Relationships.Add(new SiblingRelationship { RelationTo = sibling, RelationshipType = RelationshipType.Sibling });
            if (!sibling.Siblings.Contains(person))
                sibling.Relationships.Add(new SiblingRelationship { RelationTo = person, RelationshipType = RelationshipType.Sibling });
            if (!this.Contains(sibling))
                this.Add(sibling);
        }

        /// <summary>
        /// Removes a person together with every relationship that points at them. When the person
        /// was the current one, a relative (or else the first person left) becomes current; with
        /// nobody left Current stays, as the CurrentChanged handlers read Current.Id.
        /// </summary>
        public void DeletePerson(Person person)
        {
            if (person == null)
                return;

            var relatives = person.ImmediateRelatives.Where(r => r != null).ToList();
            foreach (Person relative in relatives)
            {
                var back = relative.Relationships.Where(r => r.RelationTo == person).ToList();
                foreach (Relationship relationship in back)
                    relative.Relationships.Remove(relationship);
            }
            person.Relationships.Clear();
            person.DeleteStory();

            this.Remove(person);

            if ((object)Current == (object)person && this.Count > 0)
                Current = relatives.FirstOrDefault(r => this.Contains(r)) ?? this[0];

            OnContentChanged();
            RebuildTrees();

            if (this.Count == 0 && EveryoneDeleted != null)
                EveryoneDeleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Deletes the current person.
        /// </summary>
        public void DeleteCurrentPerson()
        {
            DeletePerson(Current);
        }

        protected override void InsertItem(int index, Person item)
        {
            base.InsertItem(index, item);
            if (item != null && item.Id != null && !lookup.ContainsKey(item.Id))
                lookup.Add(item.Id, item);
        }

        protected override void RemoveItem(int index)
        {
            Person item = this[index];
            base.RemoveItem(index);
            if (item != null && item.Id != null && (object)Find(item.Id) == (object)item)
                lookup.Remove(item.Id);
        }

        protected override void SetItem(int index, Person item)
        {
            base.SetItem(index, item);
            RebuildLookup();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            lookup.Clear();
        }

        /// <summary>
        /// Sent when the collection of people changes, except during the bulk-add methods.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_isAdding == false)
                base.OnCollectionChanged(e);
        }

        private Dictionary<string, Person> lookup;
        private bool _isAdding = false;
    }
}

/*
 * Models privacy flags and the links between people in a family tree. Privacy raises change
 * notifications for its two flags and for the properties derived from them. A Relationship points
 * to another Person and copies that person's id and full name, which serialize while the Person
 * link itself does not. RelationshipCollection keeps a dictionary from person id to relationship
 * beside its list, and Add, Remove, Clear and RebuildLookup keep the two in step. ParentSet
 * compares a pair of parents without regard to order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Indicates if a record is read only or private.
	/// </summary>
	[Serializable]
	public sealed class Privacy : NotifyPropertyChangedBase
	{
		bool _readonly;

		public bool IsReadOnly
		{
			get
			{
				return _readonly;
			}
			set
			{
				if (_readonly != value)
				{
					_readonly = value;



					// Notifications go out only when the value actually changes, and the two
					// derived properties are notified too because both are computed from this
					// flag.
					this.OnPropertyChanged("IsReadOnly");
					this.OnPropertyChanged("IsPrivateAndReadOnly");
					this.OnPropertyChanged("HasPrivacy");
				}
			}
		}





		bool _private;

		public bool IsPrivate
		{
			get
			{
				return _private;
			}
			set
			{
				if (_private != value)
				{
					_private = value;



					this.OnPropertyChanged("IsPrivate");
					this.OnPropertyChanged("IsPrivateAndReadOnly");
					this.OnPropertyChanged("HasPrivacy");
				}
			}
		}



		[XmlIgnore]
		public bool IsPrivateAndReadOnly
		{
			get
			{
				return IsReadOnly && IsPrivate;
			}
		}

		[XmlIgnore]
		public bool HasPrivacy
		{
			get
			{
				return IsReadOnly || IsPrivate;
			}
		}






		/// <summary>
		/// Each flag is cleared through its setter, so a notification fires for whichever flag was
		/// set.
		/// </summary>
		public void RemovePrivacy()
		{
			this.IsReadOnly = false;
			this.IsPrivate = false;
		}

		/// <summary>
		/// Whether a person's details may be shown at the given time: those of a living person
		/// and of a person marked private are confidential.
		/// </summary>
		public VisibilityType GetVisibilityStatus(DateTime now, bool isLiving, RelationshipCollection relationships)
		{
			// The now and relationships arguments are not read, and only the two flags decide the
			// result. For example, a living person who is not marked private is still
			// Confidential.
			return (IsPrivate || isLiving) ? VisibilityType.Confidential : VisibilityType.Visible;
		}





	}





	/// <summary>
	/// Base class for all relationships.
	/// </summary>
	[Serializable]
	public abstract class Relationship
	{
		Person _relationTo;



		[XmlIgnore]
		public Person RelationTo
		{
			get
			{
				return _relationTo;
			}
			set
			{
				if (this._relationTo != value)
				{
					// Setting null clears only the link, and PersonId and PersonFullName keep
					// their last values. Setting a person copies its id and primary full name,
					// which are the serialized form of the link because RelationTo is XmlIgnore.
					if (value == null)
					{
						_relationTo = null;
					}
					else
					{
						_relationTo = value;
						this.PersonId = value.Id;
						this.PersonFullName = value.PrimaryName.FullName;
					}
				}
			}
		}








		string _personId;


		public string PersonId
		{
			get
			{
				return _personId;
			}
			set
			{
				_personId = value;
			}
		}






		string _personFullName;


		public string PersonFullName
		{
			get
			{
				return _personFullName;
			}
			set
			{
				_personFullName = value;
			}
		}




		RelationshipType _relationshipType;


		public RelationshipType RelationshipType
		{
			get
			{
				return _relationshipType;
			}
			set
			{
				_relationshipType = value;
			}
		}














		protected Relationship()
		{

		}
	}




	/// <summary>
	/// A relationship to a child.
	/// </summary>
	[Serializable]
	public sealed class ChildRelationship : Relationship
	{
		ParentChildModifier _parentChildModifier;

		public ParentChildModifier ParentChildModifier
		{
			get
			{
				return _parentChildModifier;
			}
			set
			{
				_parentChildModifier = value;
			}
		}
	}




	/// <summary>
	/// A relationship to a parent.
	/// </summary>
	[Serializable]
	public sealed class ParentRelationship : Relationship
	{
		ParentChildModifier _parentChildModifier;

		public ParentChildModifier ParentChildModifier
		{
			get
			{
				return _parentChildModifier;
			}
			set
			{
				_parentChildModifier = value;
			}
		}
	}




	public sealed class ParentSet : IEquatable<ParentSet>
	{
		public ParentSet()
		{

		}


		public ParentSet(Person firstParent, Person secondParent)
		{
			this.FirstParent = firstParent;
			this.SecondParent = secondParent;
		}


		private Person _parent1;


		/// <summary>
		/// A parent. This could be the mother or father.
		/// </summary>
		public Person FirstParent
		{
			get
			{
				return _parent1;
			}
			set
			{
				_parent1 = value;
			}
		}






		private Person _parent2;


		/// <summary>
		/// A parent. This could be the mother or father.
		/// </summary>
		public Person SecondParent
		{
			get
			{
				return _parent2;
			}
			set
			{
				_parent2 = value;
			}
		}



		public string Name
		{
			get
			{
				// Both parents must be set, and their full names are joined with " & ".
				return FirstParent.PrimaryName.FullName + " & " + SecondParent.PrimaryName.FullName;
			}
		}



		/// <summary>
		/// Do two instances equal?
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(ParentSet other)
		{
			if (other == null)
			{
				return false;
			}

			// The same pair matches in either order, so (A, B) equals (B, A). This instance's
			// parents must be non-null.
			if (this.FirstParent.Equals(other.FirstParent))
			{
				if (this.SecondParent.Equals(other.SecondParent))
				{
					return true;
				}
			}

			if (this.FirstParent.Equals(other.SecondParent))
			{
				if (this.SecondParent.Equals(other.FirstParent))
				{
					return true;
				}
			}

			return false;
		}
	}




	public sealed class ParentSetCollection : Collection<ParentSet>
	{
		public ParentSetCollection()
		{

		}
	}






	[Serializable]
	public sealed class RelationshipCollection : ObservableCollection<Relationship>
	{
		/// <summary>
		/// Maps a person id to the first relationship added for that person. Later relationships to
		/// the same id stay in the list but are not indexed.
		/// </summary>
		Dictionary<String, Relationship> lookup;


		public RelationshipCollection()
		{
			lookup = new Dictionary<string, Relationship>(20);
		}



		/// <summary>
		/// These methods hide rather than override the base methods, so calls made through an
		/// ObservableCollection&lt;Relationship&gt; reference leave the lookup unchanged.
		/// </summary>
		new public void Add(Relationship r)
		{
			// The item joins the list even when RelationTo is null; only the indexing is skipped.
			base.Add(r);

			if (r.RelationTo == null)
			{
				// can't add a null relationship to the lookup
				return;
			}

			if (lookup.ContainsKey(r.RelationTo.Id) == false)
			{
				lookup.Add(r.RelationTo.Id, r);
			}
		}



		public Relationship Find(string id)
		{
			// Returns null for an id that is null, blank or not indexed.
			if (string.IsNullOrWhiteSpace(id) == false)
			{
				if (lookup.ContainsKey(id) == true)
				{
					return lookup[id];
				}
			}


			return null;
		}




		new public void Remove(Relationship r)
		{
			base.Remove(r);

			if (r.RelationTo != null)
			{
				// The id key is removed even if another relationship to the same person is still
				// in the list, and the removed relationship is then detached from its person.
				lookup.Remove(r.RelationTo.Id);
				r.RelationTo = null;
			}
		}




		new public void Clear()
		{
			// Every relationship is detached from its person before the list and the index are
			// emptied.
			foreach (var x in this)
			{
				x.RelationTo = null;
			}


			base.Clear();
			this.lookup.Clear();
		}






		/// <summary>
		/// Builds an index based on the object ID.
		/// </summary>
		public void RebuildLookup()
		{
			// Recomputes the index from the current items, for example after RelationTo was set on
			// items without going through Add. As in Add, the first relationship for each id wins.
			lookup.Clear();

			foreach (var r in this)
			{
				if (r.RelationTo != null)
				{
					if (lookup.ContainsKey(r.RelationTo.Id) == false)
					{
						lookup.Add(r.RelationTo.Id, r);
					}
				}
			}
		}




	}
}

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows; // System.Windows.Size

namespace Telvozo.MyFamilyTree
{ // classes in the model represent the genealogical data about individuals and their relationships
	/// <summary>
	/// Represents the relationship of two spouses. At most one instance of this class is allowed to represent
	/// the relationship of the same two spouses. The same instance may be used regardless of the direction
	/// of the spousal relationship, since spousal relationships do not have isActive fields.
	/// </summary>
	[Serializable()]
	public sealed class SpouseRelationship : Relationship
	{
		/* *** FIELDS ************************************************************************************************/

		private IndividualFact _marriage;
		private IndividualFact _divorce;
		
		private FactCollection _facts;
		private FactCollection _LDSFacts;
		private string _note;

		private SpouseModifier _spouseModifier;
		
		/* *** CONSTRUCTORS ******************************************************************************************/

		/// <summary>
		/// A spouse relationship with empty marriage and divorce facts and no other facts.
		/// </summary>
		public SpouseRelationship()
		{
			RelationshipType = RelationshipType.Spouse;
			_marriage = new IndividualFact { Tag = "MARR" };
			_divorce = new IndividualFact { Tag = "DIV" };
			_facts = new FactCollection();
			_LDSFacts = new FactCollection();
		}

		public SpouseRelationship(Person spouse, SpouseModifier spouseModifier) : this()
		{
			RelationTo = spouse;
			_spouseModifier = spouseModifier;
		}

		/* *** PROPERTIES ********************************************************************************************/

		/// <summary>
		/// A collection of facts associated with this spouse relationship.
		/// </summary>
		public FactCollection Facts { get { return _facts; } set { _facts = value; } }

		/// <summary>
		/// A collection of LDSFacts associated with this spouse relationship.
		/// </summary>
		public FactCollection LDSFacts { get { return _LDSFacts; } set { _LDSFacts = value; } }

		/// <summary>
		/// A note associated with the spouse marriage fact.
		/// </summary>
		public string Note { get { return _note; } set { _note = value; } }

		/// <summary>
		// A list of facts to be shown in a spouse information window.
		/// </summary>
		[XmlIgnore]
		public FactCollection AllFacts
		{
			// Built fresh on every read from the other members, which is why it is marked
			// XmlIgnore. Order is marriage, divorce, Facts, then LDSFacts.
			get
			{
				// A new collection, so adding to or removing from the result leaves this
				// relationship's own collections unchanged.
				FactCollection facts = new FactCollection();
				if(_marriage != null) facts.Add(_marriage);
				// A stored divorce is listed only while the modifier is Former; with any other
				// modifier it stays stored but is not shown.
				if(this.SpouseModifier == SpouseModifier.Former && _divorce != null) facts.Add(_divorce);
				facts.AddRange(Facts);
				facts.AddRange(LDSFacts);
				return facts;
			}
		}

		public SpouseModifier SpouseModifier { get { return _spouseModifier; } set { _spouseModifier = value; } }

		public IndividualFact Marriage { get { return _marriage; } set { _marriage = value; } }
		public IndividualFact Divorce { get { return _divorce; } set { _divorce = value; } }
	}
}

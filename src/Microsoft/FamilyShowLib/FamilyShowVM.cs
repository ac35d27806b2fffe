using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Xml.Serialization;
using WPFMessageBox;
using Telvozo.MyFamilyTreeLocalization;
using System.Windows.Threading;

namespace Microsoft.FamilyShowLib {
#region Relationship

    /// <summary>
    /// Represents a relationship between two people.
    /// </summary>
    [Serializable( )]
    public abstract class Relationship
    {
        #region Fields

        /// <summary>
        /// Its property is XmlIgnore, so XML deserialization restores only _personId; this stays
        /// null until RelationTo is set.
        /// </summary>
        private Person _relationTo;
        private RelationshipType _relationshipType;
        private string _personId;

        #endregion

        #region Properties and Constructors

        /// <summary>
        /// Gets or sets the relationship type between the person this instance was read from and the person referenced in this instance.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the person the relationship is pointing to.
        /// </summary>
        [XmlIgnore]
        public Person RelationTo
        {
            get
            {
                return _relationTo;
            }
            set
            {
                // Value must not be null: the field is assigned before value.Id is read, so a null
                // throws after _relationTo has already changed.
                _relationTo = value;

                // Keep the person ID in step with the person.
                PersonId = value.Id;
            }
        }

        /// <summary>
        /// Gets or sets the person's ID that this relationship is referencing.
        /// </summary>
        public string PersonId
        {
            get
            {
                return _personId;
            }
            set
            {
                // Does not touch _relationTo, so setting this alone can leave the id and the
                // person out of step.
                _personId = value;
            }
        }

  
        /// <summary>
        /// Initializes a new instance of the <see cref="Relationship"/> class.
        /// </summary>
        protected Relationship( )
        {
    
        }
        #endregion
    }
    #endregion

#region Child relationship
    /// <summary>
    /// Represents a child relationship between two people.
    /// </summary>
    [Serializable( )]
    public class ChildRelationship : Relationship
    {
        #region Fields

        /// <summary>
        /// Holds the enum's zero value until a caller or the serialized data sets it.
        /// </summary>
        private ParentChildModifier _parentChildModifier;

        #endregion

        #region Properties and Constructors

        /// <summary>
        /// Gets or sets the parent child modifier describing the association between a parent and child.
        /// </summary>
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
        #endregion
    }
    #endregion
}

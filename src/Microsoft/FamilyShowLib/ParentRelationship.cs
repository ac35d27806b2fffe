using System;
using System.Xml.Serialization;

namespace Microsoft.FamilyShowLib
{
    /// <summary>
    /// Represents a parent to a child.
    /// </summary>
    [Serializable]
    public class ParentRelationship : Relationship
    {

        /// <summary>
        /// Gets or sets a value indicating the modifier to the parent to child relationship.
        /// </summary>
        public ParentChildModifier ParentChildModifier { get; set; }
    }
}

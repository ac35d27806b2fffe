namespace Microsoft.FamilyShowLib
{
    using System;

    /// <summary>
    /// Represents a sibling of a person.
    /// </summary>
    [Serializable]
    public class SiblingRelationship : Relationship
    {
    }
}

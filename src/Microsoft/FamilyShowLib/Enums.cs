namespace Microsoft.FamilyShowLib
{
    /// <summary>
    /// Gender of a person in a FamilyShow file.
    /// </summary>
    public enum Gender
    {
        Male,
        Female
    }

    /// <summary>
    /// Kind of relationship in a FamilyShow file.
    /// </summary>
    public enum RelationshipType
    {
        Child,
        Parent,
        Sibling,
        Spouse
    }

    /// <summary>
    /// How a child is related to a parent.
    /// </summary>
    public enum ParentChildModifier
    {
        Natural,
        Adopted,
        Foster
    }

    /// <summary>
    /// Whether a spouse is a current or a former one.
    /// </summary>
    public enum SpouseModifier
    {
        Current,
        Former
    }
}

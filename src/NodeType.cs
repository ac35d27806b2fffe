namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The role a node plays on a chart; it decides the node's template.
    /// </summary>
    public enum NodeType
    {
        Primary,
        Related,
        Spouse,
        Sibling,
        SiblingLeft,
        SiblingRight,
        Empty,
        SmallEmpty,
        SmallRelated
    }
}

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A node on the family chart.
    /// </summary>
    public class FamilyNode : Node
    {
        /// <summary>
        /// Where the node's group sits in its row, from 0 (first group) towards 1.
        /// </summary>
        public double RelativeRowPosition { get; set; }
    }
}

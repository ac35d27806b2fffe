using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A set of nodes laid out together within a row or column of a chart. Subclasses place the
    /// nodes in ArrangeNodes.
    /// </summary>
    public abstract class Group : LocationElement
    {
        private readonly List<Node> _nodes;

        public Group()
        {
            _nodes = new List<Node>();
            NodeSpace = 10;
        }

        /// <summary>
        /// The nodes of the group, in layout order.
        /// </summary>
        public List<Node> Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// The space between neighbouring nodes.
        /// </summary>
        public double NodeSpace { get; set; }

        /// <summary>
        /// Adds a node to the end of the group.
        /// </summary>
        public void Add(Node node)
        {
            _nodes.Add(node);
            AddVisualChild(node);
            InvalidateMeasure();
        }

        /// <summary>
        /// Reverses the order of the nodes.
        /// </summary>
        public void Reverse()
        {
            _nodes.Reverse();
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount
        {
            get { return _nodes.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _nodes[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (Node node in _nodes)
            {
                node.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return ArrangeNodes(false);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            ArrangeNodes(true);
            return arrangeSize;
        }

        /// <summary>
        /// Places the nodes; with arrange false it only measures.
        /// </summary>
        /// <returns>The size the nodes take.</returns>
        protected abstract Size ArrangeNodes(bool arrange);
    }
}

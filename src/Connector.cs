using System.Windows;
using System.Windows.Media;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A line between two nodes of a chart, drawn by the chart in its OnRender.
    /// </summary>
    public abstract class Connector
    {
        protected Connector(NodeContainer startNodeContainer, NodeContainer endNodeContainer)
        {
            StartNodeContainer = startNodeContainer;
            EndNodeContainer = endNodeContainer;
        }

        public NodeContainer StartNodeContainer { get; private set; }

        public NodeContainer EndNodeContainer { get; private set; }

        public Node StartNode
        {
            get { return StartNodeContainer.Node; }
        }

        public Node EndNode
        {
            get { return EndNodeContainer.Node; }
        }

        /// <summary>
        /// The pen of the current drawing, made by Draw from the theme's connector brush.
        /// </summary>
        protected Pen Pen { get; set; }

        /// <summary>
        /// True when the line must not be shown for the displayed year: one of its people was not
        /// yet born.
        /// </summary>
        protected virtual bool NewFilteredState
        {
            get { return StartNode.IsFiltered || EndNode.IsFiltered; }
        }

        /// <summary>
        /// Prepares the pen; subclasses draw the line after it.
        /// </summary>
        /// <returns>False when the connector is filtered out and nothing is to be drawn.</returns>
        public virtual bool Draw(DrawingContext drawingContext)
        {
            if (NewFilteredState)
            {
                return false;
            }

            Brush brush = Application.Current.TryFindResource("ChartConnectorBrush") as Brush ?? Brushes.Gray;
            Pen = new Pen(brush, 1);
            return true;
        }

        /// <summary>
        /// Two connectors are equal when they join the same containers.
        /// </summary>
        public override bool Equals(object obj)
        {
            Connector other = obj as Connector;
            return other != null && other.GetType() == GetType()
                && other.StartNodeContainer == StartNodeContainer && other.EndNodeContainer == EndNodeContainer;
        }

        public override int GetHashCode()
        {
            return StartNodeContainer.GetHashCode() ^ EndNodeContainer.GetHashCode();
        }
    }
}

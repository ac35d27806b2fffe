/*
 * Lays out the nodes of one ancestors group as a vertical stack at x = 0, with NodeSpace between
 * nodes, and reports the size of the stack.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    public class AncestorsGroup : Group
    {
        #region Public Methods

        /// <summary> 
        /// Arranges the nodes of this group.
        /// </summary> 
        internal void ArrangeNodes()
        {
            ArrangeNodes(true);
        }

        /// <summary>
        /// With arrange false this only measures. Example: heights 40 and 60 with NodeSpace 10
        /// place the nodes at y 0 and 50 and return height 110; with no nodes the size is zero.
        /// </summary>
        protected override Size ArrangeNodes(bool arrange)
        {
            var height = 0.0;
            var rect = new Rect();
            var size = new Size();

            size = new Size(0, 0);

            foreach (var node in Nodes)
            {
                rect.X = 0;
                rect.Y = height;
                rect.Width = node.Width;
                rect.Height = node.DesiredSize.Height;

                if (arrange)
                {
                    node.Arrange(rect);
                    node.Location = rect.TopLeft;
                }

                size.Width = Math.Max(size.Width, node.DesiredSize.Width);
                size.Height = height + node.DesiredSize.Height;

                height = height + rect.Height + NodeSpace;
            }

            return size;
        }

        #endregion Public Methods
    }
}

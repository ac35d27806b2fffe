/*
 * Lays out groups of ancestor nodes as one vertical column with a 10-unit margin. Nodes are
 * measured for the widest desired width, every node and group is set to that width, and the groups
 * are stacked top to bottom with GroupSpace between them. Groups are positioned only when arrange
 * is true; otherwise only the total size is computed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    public class AncestorsColumn : GroupCollection
    {
        protected override Size ArrangeGroups(Boolean arrange)
        {
            Double xmaster = 10.0, x = xmaster, y = xmaster, xwidth = 0.0;
            Node parent;
            AncestorsNode node;
            Rect r = new Rect();
            Size size = new Size(0.0, 0.0), childSize;

            // Widest desired width of any node across all groups; stays 0 when there are no nodes.
            foreach (Group group in Groups)
            {
                foreach (Node n in group.Nodes)
                {
                    parent = n;
                    childSize = parent.DesiredSize;
                    if (childSize.Width > xwidth)
                        xwidth = parent.DesiredSize.Width;
                }
            }

            // Each foreach casts its items, so every group must be an AncestorsGroup and every
            // node an AncestorsNode, or the cast throws.
            foreach (AncestorsGroup nodeGroup in Groups)
            {
                foreach (AncestorsNode anode in nodeGroup.Nodes)
                {
                    node = anode;
                    node.Width = xwidth;
                }
                nodeGroup.Width = xwidth;
            }

            foreach (Group group in Groups)
            {
                r.X = x;
                r.Y = y;
                r.Width = group.Width;
                r.Height = group.DesiredSize.Height;
                if (arrange)
                {
                    group.Arrange(r);
                    group.Location = r.TopLeft;
                }

                size.Width = Math.Max(size.Width, group.DesiredSize.Width);
                // Example: with heights 50 and 30 and GroupSpace 5, the groups sit at y=10 and
                // y=65, so the height here is 95 and the returned height is 115.
                size.Height = y + group.DesiredSize.Height;
                y += r.Height + GroupSpace;
            }
            return new Size(size.Width + 2.0 * xmaster, size.Height + 2.0 * xmaster);
        }
    }
}

/*
 * Places nodes in one left-to-right row under a 25-unit top gap and returns the row's size; with
 * arrange false it only measures.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
	public class FamilyGroup : Group
	{
		public Boolean IsLeft { get; set; }

		protected override Size ArrangeNodes(Boolean arrange)
		{
			Double px = 0;
			Double vertical_space = 25;
			Rect arrange_rect = new Rect();
			Size size = new Size(0, 0);
			foreach (Node node in this.Nodes)
			{
				arrange_rect.Height = node.DesiredSize.Height + vertical_space;
				arrange_rect.Y = vertical_space;
				size.Height = Math.Max(size.Height, node.DesiredSize.Height + vertical_space);
				Size s = node.DesiredSize;
				arrange_rect.Width = s.Width;
				arrange_rect.X = px;

				if (arrange)
				{
					node.Arrange(arrange_rect);
					node.Location = arrange_rect.TopLeft;
				}

				// Width ends at the last node's right edge, without trailing spacing: widths 40
				// and 60 with NodeSpace 10 give 110.
				size.Width = px + s.Width;
				px += arrange_rect.Width + NodeSpace;
			}
			return size;
		}
	}
}

/*
 * Lays out the row's groups left to right, spaced by GroupSpace, and returns the size they need.
 * With arrange true it also places each group and records its location, and it tags every node
 * with its group's fractional position in the row.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
  public class FamilyRow : GroupCollection
  {
    protected override Size ArrangeGroups(bool arrange)
    {
      double margin = 10;
      double x = margin, yi = margin;

      Rect item = new Rect();
      Size result = new Size(0, 0);

      double index = 0, count = Groups.Count;

      foreach (Group group in Groups)
      {
        item.X = x;
        item.Y = yi;
        item.Width = group.DesiredSize.Width;
        item.Height = group.DesiredSize.Height;
        if (arrange)
        {
          group.Arrange(item);
          group.Location = item.TopLeft;
        }
        result.Width = x + group.DesiredSize.Width;
        result.Height = Math.Max(result.Height, group.DesiredSize.Height);
        x += item.Width + GroupSpace;

        // With 4 groups the positions are 0, 0.25, 0.5 and 0.75; an empty row never enters the
        // loop, so it never divides by zero.
        double relativeRowPosition = index / count;
        foreach (Node node in group.Nodes)
          ((FamilyNode)node).RelativeRowPosition = relativeRowPosition;

        index++;
      }

      return new Size(result.Width + 2 * margin, result.Height + 2 * margin);
    }
  }
}

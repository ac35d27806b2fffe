using System.Windows;
using System.Windows.Media;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    class DiagramHelpers
    {
        internal static void DrawText(DrawingContext drawingContext,
                                    FormattedText format,
                                    double xbounds,
                                    double ybounds)
        {
            if (drawingContext == null)
                return;

            MatrixTransform matrix = null;

            //if UI is RTL mirror the drawing context with
            //y axis making it RTL
            if (LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft)
            {
                // Matrix (-1,0,0,1,x,y) flips X about the origin and then shifts by the bounds, so
                // a point (px,py) lands at (x-px, y+py).
                matrix = new MatrixTransform(-1, 0, 0, 1, xbounds, ybounds);
            }

            // Text drawn at the origin of the flipped space ends at xbounds and runs leftward from
            // it.
            if (matrix != null)
            {
                drawingContext.PushTransform(matrix);

                //draw the text through the mirror
                drawingContext.DrawText(format, new Point(0, 0));

                // Pop must pair with PushTransform, or later drawing on this context would stay
                // mirrored.
                drawingContext.Pop();
            }
            else
            {
                //flow direction is LTR, draw the text at the bounds
                drawingContext.DrawText(format, new Point(xbounds, ybounds));
            }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Prints the family or the ancestors chart through the print preview.
    /// </summary>
    internal static class ChartPrintManager
    {
        /// <summary>
        /// Prints the chart of whichever viewer is given.
        /// </summary>
        public static void PrintChart(AncestorsChartViewer ancestorsChartViewer, FamilyChartViewer familyChartViewer)
        {
            FrameworkElement chart = ancestorsChartViewer != null ? (FrameworkElement)ancestorsChartViewer.Chart : familyChartViewer.Chart;

            // The print converters give the nodes paper colours while the action is Printing, so
            // the chart is rebuilt for the picture and again afterwards.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Printing;
            UpdateChart(ancestorsChartViewer, familyChartViewer);
            chart.UpdateLayout();

            double width = chart.ActualWidth;
            double height = chart.ActualHeight;
            BitmapSource picture = width == 0 || height == 0 ? null : CaptureChart(chart, width, height);

            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
            UpdateChart(ancestorsChartViewer, familyChartViewer);

            if (picture == null)
            {
                return;
            }

            Person current = Data.Instance.People.Current;

            PrintableElement element = new PrintableElement
            {
                ElementToPrint = new Image { Source = picture, Width = width, Height = height },
                Width = width,
                Height = height,
                Title = current != null ? current.PrimaryName.FirstLast : string.Empty,
                ShowFamilyCrest = true
            };

            PrintPreview preview = new PrintPreview(true);
            preview.LoadPreview(element);
            preview.ShowDialog();
        }

        private static void UpdateChart(AncestorsChartViewer ancestorsChartViewer, FamilyChartViewer familyChartViewer)
        {
            if (ancestorsChartViewer != null)
            {
                ancestorsChartViewer.Chart.UpdateChart();
            }
            else
            {
                familyChartViewer.Chart.UpdateChart();
            }
        }

        /// <summary>
        /// Takes a picture of the chart at its unzoomed size, so the print does not change when the
        /// chart on screen is rebuilt.
        /// </summary>
        private static BitmapSource CaptureChart(Visual chart, double width, double height)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                VisualBrush brush = new VisualBrush(chart)
                {
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewbox = new Rect(0, 0, width, height)
                };
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                context.DrawRectangle(brush, null, new Rect(0, 0, width, height));
            }

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }
    }
}

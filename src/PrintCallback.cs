/*
 * Prints or previews one of three kinds of content to the print queue set in Queue: a single
 * element fitted to one page, a poster split into tiles by TilePaginator, or a story text range
 * paginated by StoryDocumentPaginator. Each operation gets the page size from the queue's
 * UserPrintTicket media size, swapping width and height for landscape. Previews are PNG files
 * written to PreviewFileName, while printing goes through a PrintDialog bound to the same queue
 * and ticket. Queue, PreviewFileName and the element or text range for the chosen mode must be set
 * before any call, and PrintPreviewPoster also fills Rows and Columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace Telvozo.MyFamilyTree
{
    public class PrintCallback
    {
        /// <summary>
        /// Used as the PNG path for previews, as the job description in PrintElement, and, without
        /// its extension, as the job description when a story is printed.
        /// </summary>
        public string PreviewFileName { get; set; }
        public PrintQueue Queue { get; set; }
        public FrameworkElement PrintableElement { get; set; }
        public TextRange PrintableTextRange { get; set; }
        public string Title { get; set; }
        public bool ShowFamilyCrest { get; set; }
        /// <summary>
        /// When true, GeneratePrintPreview renders at the size of the PrintWrapper's PrintableArea
        /// instead of the page size, so PrintableElement must then be a PrintWrapper.
        /// </summary>
        public bool IsPoster { get; set; }
        /// <summary>
        /// Rows and Columns are set only by PrintPreviewPoster, from the tuple returned by
        /// TilePaginator.PreviewPoster.
        /// </summary>
        public int Rows { get; set; }
        public int Columns { get; set; }

        public void PrintPoster()
        {
            Size pageSize;
            PageImageableArea imageableArea;
            // PageMediaSize values are nullable, so .Value throws if the ticket carries no media
            // width or height.
            pageSize = new Size(Queue.UserPrintTicket.PageMediaSize.Width.Value, Queue.UserPrintTicket.PageMediaSize.Height.Value);
            // Landscape swaps the two sides, for example 816 x 1056 becomes 1056 x 816.
            if (Queue.UserPrintTicket.PageOrientation == PageOrientation.Landscape)
            {
                pageSize = new Size(Queue.UserPrintTicket.PageMediaSize.Height.Value, Queue.UserPrintTicket.PageMediaSize.Width.Value);
            }
            imageableArea = Queue.GetPrintCapabilities(Queue.UserPrintTicket).PageImageableArea;
            // PrintableElement must be a PrintWrapper; any other element gives the tiler null.
            TilePaginator.CreatePoster(this.PrintableElement as PrintWrapper, pageSize, true, imageableArea, Queue);
        }

        public void PrintPreviewPoster()
        {
            Size pageSize;
            PageImageableArea imageableArea;
            Tuple<int, int> rowsCols;
            // A zero margin stops layout from offsetting the element, so the rendered image starts
            // at the bitmap's origin.
            this.PrintableElement.Margin = new Thickness(0);
            // The full-element preview PNG is written before the tile counts are worked out.
            GeneratePrintPreview();
            pageSize = new Size(Queue.UserPrintTicket.PageMediaSize.Width.Value, Queue.UserPrintTicket.PageMediaSize.Height.Value);
            if (Queue.UserPrintTicket.PageOrientation == PageOrientation.Landscape)
            {
                pageSize = new Size(Queue.UserPrintTicket.PageMediaSize.Height.Value, Queue.UserPrintTicket.PageMediaSize.Width.Value);
            }
            imageableArea = Queue.GetPrintCapabilities(Queue.UserPrintTicket).PageImageableArea;
            rowsCols = TilePaginator.PreviewPoster(this.PrintableElement as PrintWrapper,
                pageSize, imageableArea);
            Rows = rowsCols.Item1;
            Columns = rowsCols.Item2;
        }

        public void PrintPreviewElement()
        {
            this.PrintableElement.Margin = new Thickness(0);
            GeneratePrintPreview();
        }

        public void PrintElement()
        {
            Size size;
            FixedPage fixedPage;

            size = new Size((double)Queue.UserPrintTicket.PageMediaSize.Width, (double)Queue.UserPrintTicket.PageMediaSize.Height);
            if (Queue.UserPrintTicket.PageOrientation == PageOrientation.Landscape)
            {
                size = new Size((double)Queue.UserPrintTicket.PageMediaSize.Height, (double)Queue.UserPrintTicket.PageMediaSize.Width);
            }

            fixedPage = new FixedPage();
            fixedPage.Width = size.Width;
            fixedPage.Height = size.Height;
            // A WPF element can have only one parent, so the element is attached to the page only
            // for this job and detached again afterwards.
            fixedPage.Children.Add(PrintableElement);

            PrintDialog printDialog = new PrintDialog();
            printDialog.PrintQueue = Queue;
            printDialog.PrintTicket = Queue.UserPrintTicket;
            printDialog.PrintVisual(fixedPage, PreviewFileName);

            // Detaching the element frees it to be shown or printed again elsewhere.
            fixedPage.Children.Clear();
        }

        public void PrintStory()
        {
            CreateStory(true);
        }

        public void PrintPreviewStory()
        {
            CreateStory(false);
        }

        /// <summary>
        /// Copies the text range into a new FlowDocument by saving it as XAML and loading it back,
        /// so the copy can be restyled and paginated without touching the source range.
        /// </summary>
        private void CreateStory(bool print = false)
        {
            MemoryStream ms = new MemoryStream();
            PrintableTextRange.Save(ms, DataFormats.Xaml);
            ms.Position = 0;
            FlowDocument story = new FlowDocument();
            TextRange trSource = new TextRange(story.ContentStart, story.ContentEnd);
            trSource.Load(ms, DataFormats.Xaml);
            TextRange trTarget = new TextRange(story.ContentStart, story.ContentEnd);
            PageImageableArea imageableArea;
            PageMediaSize pageMediaSize;
            double xTemp, yTemp;

            // Assigning Text replaces the range's content with plain text, so the font and colour
            // set below apply uniformly to the whole story.
            trTarget.Text = trTarget.Text.Replace("<LINE_BREAK>", Environment.NewLine);
            // An empty story gets no styling but is still paginated.
            if (!trTarget.IsEmpty)
            {
                trTarget.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
                trTarget.ApplyPropertyValue(TextElement.FontFamilyProperty, Properties.Settings.Default.StoryFontFamily);
                trTarget.ApplyPropertyValue(TextElement.FontSizeProperty, 13.0);
            }

            imageableArea = Queue.GetPrintCapabilities(Queue.UserPrintTicket).PageImageableArea;
            pageMediaSize = Queue.UserPrintTicket.PageMediaSize;
            xTemp = pageMediaSize.Width.Value;
            yTemp = pageMediaSize.Height.Value;
            if (Queue.UserPrintTicket.PageOrientation == PageOrientation.Landscape)
            {
                xTemp = pageMediaSize.Height.Value;
                yTemp = pageMediaSize.Width.Value;
            }

            DocumentPaginator storyDocumentPaginator = ((IDocumentPaginatorSource)story).DocumentPaginator;
            storyDocumentPaginator = new StoryDocumentPaginator(storyDocumentPaginator, new Size(xTemp, yTemp), new Size(0, 0), this.Title, this.ShowFamilyCrest, imageableArea);
            story.PageHeight = imageableArea.ExtentHeight - 50;//height of minimize/maximize/close bar
            story.PageWidth = imageableArea.ExtentWidth - 22;//width of scrolling bar
            story.PagePadding = new Thickness(10, 50, 10, 0);
            // An infinite column width keeps the flow document in a single column across the page.
            story.ColumnWidth = double.PositiveInfinity;
            if (print)
            {
                PrintDialog printDialog = new PrintDialog();
                printDialog.PrintQueue = Queue;
                printDialog.PrintTicket = Queue.UserPrintTicket;
                printDialog.PrintDocument(storyDocumentPaginator, Path.GetFileNameWithoutExtension(PreviewFileName));
            }
            else
            {
                // A preview renders only the first page, as a PNG at 96 dpi. Page sizes are in
                // 1/96 inch units, so one unit becomes one pixel, with fractions truncated.
                DocumentPage documentPage = storyDocumentPaginator.GetPage(0);
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)documentPage.Size.Width, (int)documentPage.Size.Height, 96, 96, PixelFormats.Default);
                renderTargetBitmap.Render(documentPage.Visual);

                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                // FileMode.Create overwrites any earlier preview at the same path.
                using (FileStream fileStream = new FileStream(PreviewFileName, FileMode.Create, FileAccess.Write))
                {
                    pngBitmapEncoder.Save(fileStream);
                }
            }
        }

        /// <summary>
        /// Lays the element out and renders it to a PNG at PreviewFileName. Posters render at the
        /// wrapper's printable-area size, and everything else renders at the oriented page size.
        /// </summary>
        public void GeneratePrintPreview()
        {
            Size size;
            double xTemp, yTemp;

            PrintTicket printTicket = Queue.UserPrintTicket;
            PageMediaSize pageMediaSize = printTicket.PageMediaSize;
            size = new Size((double)pageMediaSize.Width, (double)pageMediaSize.Height);
            if (Queue.UserPrintTicket.PageOrientation == PageOrientation.Landscape)
            {
                size = new Size((double)pageMediaSize.Height, (double)pageMediaSize.Width);
            }

            // This first layout pass uses the element's own Width and Height, which gives
            // PrintableArea the ActualWidth and ActualHeight read below for posters.
            this.PrintableElement.Measure(new Size(this.PrintableElement.Width, this.PrintableElement.Height));
            this.PrintableElement.Arrange(new Rect(0, 0, this.PrintableElement.Width, this.PrintableElement.Height));

            if (IsPoster)
            {
                yTemp = (this.PrintableElement as PrintWrapper).PrintableArea.ActualHeight;
                xTemp = (this.PrintableElement as PrintWrapper).PrintableArea.ActualWidth;
            }
            else
            {
                yTemp = size.Height;
                xTemp = size.Width;
            }

            // The second pass lays the element out again at the size that will be rendered.
            this.PrintableElement.Measure(new Size(xTemp, yTemp));
            this.PrintableElement.Arrange(new Rect(0, 0, xTemp, yTemp));//otherwise the visual does not appear.

            PngBitmapEncoder bitPngBitmapEncoder = new PngBitmapEncoder();
            // The bitmap's pixel size is the truncated layout size at 96 dpi, so a 816.4 x 1056.9
            // layout gives an 816 x 1056 image.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)xTemp, (int)yTemp, 96, 96, PixelFormats.Default);
            renderTargetBitmap.Render(this.PrintableElement);
            bitPngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            // File.Create replaces any existing preview file.
            using (Stream stream = File.Create(PreviewFileName))
                bitPngBitmapEncoder.Save(stream);
        }

    }
}

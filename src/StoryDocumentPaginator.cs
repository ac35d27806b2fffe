/*
 * Wraps another DocumentPaginator and decorates each of its pages with a border, bold title,
 * optional family crest, separator line and a footer holding localized text and the page number.
 * The constructor derives the layout sizes once from the printer's imageable area and sizes the
 * inner paginator to the full extent. GetPage asks the inner paginator for the content page, draws
 * each decoration in its own DrawingVisual and stacks them with the content in one container
 * shifted by the computed margin. Count, validity and source all come from the wrapped paginator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Printing;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A pagination wrapper for a story's DocumentPaginator
    /// This adds header & footers to the produced pages
    /// (http://msdn.microsoft.com/en-us/library/ms750469.aspx)
    /// </summary>
    public class StoryDocumentPaginator : DocumentPaginator
    {
        /// <summary>
        /// Size reported on every page GetPage returns, even though the inner paginator lays out to
        /// the imageable extent.
        /// </summary>
        private Size _pageSize;
        /// <summary>
        /// Offset applied to every page's container; the constructor always makes both parts equal.
        /// </summary>
        private Size _margin;

        private DocumentPaginator _paginator;
        private Typeface _typeface;
        private string _title;
        private bool _showFamilyCrest;
        /// <summary>
        /// Height of the band at the bottom of _area that the border leaves out and the footer text
        /// is drawn into.
        /// </summary>
        private int _footerSpace;
        /// <summary>
        /// Imageable extent shrunk by 20 on each axis; the border, separator and footer positions
        /// are measured from it.
        /// </summary>
        private Size _area;

        #region Constructor

        public StoryDocumentPaginator(DocumentPaginator paginator, Size pageSize, Size margin, string title, bool showFamilyCrest, PageImageableArea area)
        {
            Size _footer = new Size();

            _typeface = OSInfo.RunningOnXP ?
              new Typeface("Arial") :
              new Typeface("Segoe UI");

            this._pageSize = pageSize;
            _footerSpace = 40;

            // With an extent of 500 by 700 this gives 480 by 680.
            _area = new Size(area.ExtentWidth-20, area.ExtentHeight-20);

            this._paginator = paginator;
            this._paginator.PageSize = new Size(
                area.ExtentWidth,
                area.ExtentHeight);

            _title = title;
            _showFamilyCrest = showFamilyCrest;

            // Both margin parts reduce to this value plus 10: for origins 12 and 18, the footer
            // size is 16 by 10 and the margin becomes 28 by 28.
            var totalWidth = Math.Max(area.OriginWidth, area.OriginHeight);

            _footer.Width  = totalWidth - area.OriginWidth + 10;
            _footer.Height = totalWidth - area.OriginHeight + 10;

            _margin        = new Size(_footer.Width + area.OriginWidth, _footer.Height + area.OriginHeight);
        }

        #endregion // Constructor

        #region Overriden propreties.

        public override bool IsPageCountValid
        {
            get { return _paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return _paginator.PageCount; }
        }

        public override Size PageSize
        {
            get { return _paginator.PageSize; }
            // Setting this resizes the inner paginator's layout directly, replacing the extent set
            // in the constructor; the _pageSize given to returned pages is unaffected.
            set { _paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _paginator.Source; }
        }

        #endregion

        #region Overriden methods

        public override DocumentPage GetPage(int pageNumber)
        {
            // Content page from the wrapped paginator; its bleed and content boxes are passed
            // through unchanged to the returned page.
            DocumentPage page2 = _paginator.GetPage(pageNumber);

            ContainerVisual page = new ContainerVisual();

            DrawingVisual footer = CreateFooter(page2, pageNumber);
            DrawingVisual title = CreateTitle();
            DrawingVisual familyCrest = CreateFamilyCrest();
            DrawingVisual separator = CreateSeparator(page2);
            DrawingVisual border = CreateBorder(page2);

            // Children are rendered in the order added, so the border lies behind the content and
            // the title, footer, separator and crest are drawn over it.
            page.Children.Add(border);
            page.Children.Add(page2.Visual);
            page.Children.Add(title);
            page.Children.Add(footer);
            page.Children.Add(separator);
            page.Children.Add(familyCrest);

            // One translation moves the content and every decoration together, so their
            // coordinates stay relative to the imageable area.
            page.Transform = new TranslateTransform(_margin.Width, _margin.Height);

            return new DocumentPage(page, _pageSize, page2.BleedBox, page2.ContentBox);
        }

        #endregion Ovriden methods

        #region Header & footer creation

        private DrawingVisual CreateFamilyCrest()
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // The crest is drawn only when the family has one and the caller asked for it;
                // otherwise the visual stays empty but is still added to the page.
                if (Data.Instance.Family.FamilyProperties.HasFamilyCrest && _showFamilyCrest)
                {
                    ImageSource imageSource = PhotoThumbnailHelper.CaptureImageThumbnail(Data.Instance.Family.FamilyProperties.FamilyCrest.FullyQualifiedPath, 30, false);
                    // Drawn 30 high from y 10, so it ends at 40, above the separator at 45.
                    context.DrawImage(imageSource, new Rect(10, 10, imageSource.Width, 30));
                }
            }

            return visual;
        }

        private DrawingVisual CreateFooter(DocumentPage page, int pageNumber)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                var copy = string.Format(LocalizationManager.CurrentUICulture, Telvozo.MyFamilyTreeLocalization.Properties.Resources.DiagramPrintManager_Copyright, System.DateTime.Now.Year);
                FormattedText formattedCopy = new FormattedText(Telvozo.MyFamilyTreeLocalization.Properties.Resources.DiagramPrintManager_Footer + "        " + copy,
                        LocalizationManager.CurrentUICulture, FlowDirection.LeftToRight, _typeface, 9, Brushes.Gray);
                // The y position is 5 below the bottom edge of the border, inside the reserved
                // footer band.
                context.DrawText(formattedCopy, new Point(0, _area.Height - _footerSpace + 5));

                // pageNumber is zero-based, so the first page prints as 1.
                int pageFromOne = pageNumber + 1;
                FormattedText formattedText2 = new FormattedText(pageFromOne.ToString(LocalizationManager.CurrentUICulture),
                        LocalizationManager.CurrentUICulture, LocalizationManager.CurrentUIFlowDirection, _typeface, 9, Brushes.Gray);

                context.DrawText(formattedText2, new Point(_area.Width-15, _area.Height - _footerSpace + 5));
            }

            return visual;
        }

        private DrawingVisual CreateTitle()
        {
            var visual = new DrawingVisual();

            using (var context = visual.RenderOpen())
            {
                var formattedText = new FormattedText(_title,
                        LocalizationManager.CurrentUICulture, FlowDirection.LeftToRight, _typeface, 15, Brushes.Black);

                formattedText.SetFontWeight(FontWeights.Bold);

                // The title starts at 50 when the crest occupies the left corner, and at 10
                // otherwise, using the same condition as CreateFamilyCrest.
                context.DrawText(formattedText, new Point(Data.Instance.Family.FamilyProperties.HasFamilyCrest && _showFamilyCrest ? 50 : 10, 12));
            }

            return visual;
        }

        private DrawingVisual CreateSeparator(DocumentPage page)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
                context.DrawLine(new Pen(Brushes.Gray, 1), new Point(10, 45), new Point(this._area.Width - 10, 45));

            return visual;            
        }

        private DrawingVisual CreateBorder(DocumentPage page)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
                context.DrawRoundedRectangle(null, new Pen(Brushes.Gray, 1), new Rect(0, 0, this._area.Width, this._area.Height - this._footerSpace), 0, 0);

            return visual;
        }

        #endregion Header & footer creation
    }
}

using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LocalizationResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;
using PrintDialog = System.Windows.Controls.PrintDialog;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for PrintWrapper.xaml
    /// </summary>
    public partial class PrintWrapper : UserControl
    {
        internal PrintableElement ObjectToPrint { get; set; }
        internal PrintQueue SelectedPrintQueue { get; set; }
        private
        const int PrintMargin = 10;
        private
        const int FooterHeight = 35;

        /// <summary>Constructor</summary>
        public PrintWrapper()
        {
            InitializeComponent();
        }

        /// <summary>Renders the object for printing</summary>
        /// <param name="queue">Default Print Queue</param>
        /// <param name="element">Printable Element</param>
        internal void RenderPrintWrapper(PrintQueue queue, PrintableElement element)
        {
            SelectedPrintQueue = queue;
            ObjectToPrint = element;
            // Clears the panel so that rendering again does not stack a second copy of the
            // element.
            ElementToPrint.Children.Clear();

            /* Title */
            Title.Text = ObjectToPrint.Title;

            /* Footer */
            Footer.Text = LocalizationResources.DiagramPrintManager_Footer;

            /* Copyright */
            Copyright.Text = string.Format(LocalizationResources.DiagramPrintManager_Copyright, DateTime.Now.Year);

            AddFamilyCrestToPrint();

            /* Poster */
            if (ObjectToPrint.IsPoster)
            {
                ElementToPrint.Children.Add(ObjectToPrint.ElementToPrint);
                TransformWrapperForPosterPrint();
            }
            else
            {
                TransformWrapperForSinglePagePrint();
                ElementToPrint.Children.Add(ObjectToPrint.ElementToPrint);
            }

        }

        /// <summary>Poster Print </summary>
        private void TransformWrapperForPosterPrint()
        {
            double scale = 1d;
            ObjectToPrint.ElementToPrint.LayoutTransform = new ScaleTransform(scale, scale);
            // Sizes the control to the element plus four print margins (40) plus 83 fixed units. A
            // 500-high element gives a height of 623.
            this.Height = ObjectToPrint.Height * scale + PrintMargin * 4 + 5 + 5 + 1 + 10 + 10 + 2 + 10 + 10 + 20 + 10;
            // The width never drops below 330. A 200-wide element gives 330 + 72 = 402.
            this.Width = Math.Max(330 * scale, ObjectToPrint.Width * scale) + 10 + 10 + 2 + 10 + 10 + 20 + 10;
        }

        /// <summary>Added Footer etc for 1 page printing (and preview)</summary>
        private void TransformWrapperForSinglePagePrint()
        {
            // Uses the area the printer can mark under the user's current print ticket.
            PageImageableArea area = SelectedPrintQueue.GetPrintCapabilities(SelectedPrintQueue.UserPrintTicket).PageImageableArea;

            this.Width = area.ExtentWidth;
            this.Height = area.ExtentHeight;
            this.Margin = new Thickness(area.OriginWidth, area.OriginHeight, 0, 0);

            double minOrigin = Math.Min(area.OriginWidth, area.OriginHeight);
            // Evens out unequal origins. With OriginWidth 20 and OriginHeight 30, minOrigin is 20,
            // rightMargin is 10 and topMargin is 0.
            double rightMargin = minOrigin - area.OriginWidth + PrintMargin;
            double topMargin = minOrigin - area.OriginHeight + PrintMargin;

            PageBorder.Margin = new Thickness(rightMargin, topMargin, rightMargin, topMargin);

            // Space left for the element after both margins and fixed amounts are subtracted.
            double availableHeight = area.ExtentHeight - 2 * topMargin - 73 - 2;
            double availableWidth = area.ExtentWidth - 2 * rightMargin - 22 - 2;

            /* Auto-Scaled */
            double scale = Math.Min(availableWidth / ObjectToPrint.Width, availableHeight / ObjectToPrint.Height);

            /* Only scale down */
            if (scale > 1)
            {
                // Clamps to 1 so that a small element is never enlarged. An available-to-element
                // ratio of 2 becomes 1.
                scale = 1;
            }

            ObjectToPrint.ElementToPrint.LayoutTransform = new ScaleTransform(scale, scale);
        }

        /// <summary>Adds family crest to 1 page printing</summary>
        private void AddFamilyCrestToPrint()
        {
            // The crest is shown only when the family has one and the element asks for it.
            if (Data.Instance.Family.FamilyProperties.HasFamilyCrest && ObjectToPrint.ShowFamilyCrest)
            {
                FamilyCrest.Source = PhotoThumbnailHelper.CaptureImageThumbnail(Data.Instance.Family.FamilyProperties.FamilyCrest.FullyQualifiedPath, 30, false);
            }
            else
            {
                // Clears any crest left over from an earlier render.
                FamilyCrest.Source = null;
            }
        }


    }
}

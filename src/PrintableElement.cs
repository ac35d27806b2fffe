using System.Windows;
using System.Windows.Documents;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// What the print preview prints: an element (chart, statistics) or a text (story), with its
    /// title and page options.
    /// </summary>
    public class PrintableElement
    {
        /// <summary>
        /// The element to print; it must have no parent.
        /// </summary>
        public FrameworkElement ElementToPrint { get; set; }

        /// <summary>
        /// The text to print instead of an element.
        /// </summary>
        public TextRange TextToPrint { get; set; }

        /// <summary>
        /// The width of the element at full size.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// The height of the element at full size.
        /// </summary>
        public double Height { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Whether the element is printed at full size over several pages.
        /// </summary>
        public bool IsPoster { get; set; }

        /// <summary>
        /// Whether the family crest is printed beside the title.
        /// </summary>
        public bool ShowFamilyCrest { get; set; }
    }
}

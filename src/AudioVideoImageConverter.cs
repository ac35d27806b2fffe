namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System;
    using System.Globalization;
    using System.IO;

    #endregion

    /// <summary>
    /// Declares the AudioVideoImageConverter class.
    /// </summary>
    public class AudioVideoImageConverter : ConverterMarkupExtension<AudioVideoImageConverter>
    {
        /// <summary>
        /// Initializes a new instance of the AudioVideoImageConverter class.
        /// </summary>
        public AudioVideoImageConverter()
        {
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string or null value gives a null path. Path.GetExtension then returns null
            // and the switch falls through to the default icon.
            string filePath = value as string;
            // Only the last dot segment is returned, so a compound case such as ".ICONS.XML" can
            // never match.
            string extension = Path.GetExtension(filePath);
            if (extension != null)
            {
                // The extension is upper-cased invariantly, so matching ignores case and culture.
                extension = extension.ToUpperInvariant();
            }
            switch (extension)
            {
                case ".ICL":
                case ".ICO":
                case ".ICON":
                case ".ICONS":
                case ".ICONS.XML":
                case ".ICPR":
                case ".ICS":
                case ".ICUI":
                case ".ICVVB":
                case ".ICX":
                case ".ICZIP":
                case ".ID3":
                case ".IDAPI2":
                case ".IDAPI32":
                case ".IDB":
                case ".IDC":
                case ".IDX":
                case ".IEC":
                case ".IFF":
                case ".IMP":
                case ".IND":
                case ".IPF":
                    // The path of the file itself is replaced by a bundled icon resource, so the
                    // thumbnail is always an icon chosen by extension, never the file's own
                    // content.
                    filePath = "/MyFamilyTree;component/Images/160x160 icons/Icon160.png";
                    break;

                case ".IPFIX":
                case ".IPG":
                case ".IRS":
                case ".ISP":
                case ".IST":
                case ".ITG":
                case ".ITIR":
                case ".ITS":
                case ".ITSF":
                case ".ITSP":
                case ".IVD":
                case ".IW4":
                case ".IXN":
                case ".IZZ":
                    filePath = "/MyFamilyTree;component/Images/160x160 icons/IPhot160.png";
                    break;

                default:
                    filePath = "/MyFamilyTree;component/Images/160x160 icons/Document160.png";
                    break;
            }

            // Builds a 16-pixel thumbnail of the chosen icon resource.
            return PhotoThumbnailHelper.CaptureImageThumbnail(filePath, 16, true);
        }
    }
}

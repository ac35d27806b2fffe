using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to convert a path to just its extension (including the ".").
    /// </summary>
    public class FullPathToExtensionConverter : ConverterMarkupExtension<FullPathToExtensionConverter>
    {
        /// <summary>
        /// Extension includes the dot, and is empty when the path has none.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (path == null)
            {
                // Non-string input yields an empty extension.
                return string.Empty;
            }
            
            return Path.GetExtension(path);
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Converter to chop the file name off the full file path for display in the Backstage
    /// to a maximum of 35 chars  
    /// </summary>
    public class MenuFullPathToFileNameConverter : ConverterMarkupExtension<MenuFullPathToFileNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null parameter, whatever its value, switches to folder handling.
            bool folder = false;
            if (parameter != null)
            {
                folder = true;
            }
            string path = value as string;
            if (path == null)
            {
                // Non-string input leaves the target unchanged rather than clearing it.
                return Binding.DoNothing;
            }

            if (folder)
            {
                path = path.Replace("_1Source", ".\x02d9jpg");
            }

            string fileName = Path.GetFileNameWithoutExtension(path);
            // Shortening needs at least 40 characters before the extension, so at least five are
            // cut; a 38-character name stays whole.
            if (fileName.Length > 35 && fileName.Length - 35 >= 5)
            {
                // Keeps the first 35 characters, then the ellipsis and the extension.
                return Path.GetFileName(path).Substring(0, 35) + @"..." + Path.GetExtension(path);
            }
            return Path.GetFileName(path);
        }
    }
}

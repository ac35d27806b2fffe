namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.IO;

    static public class PhotoThumbnailHelper
    {
        private const string DefaultIcon = "Media/Photo-Icon.png";

        /// <summary>
        /// Returns null for an empty or missing file path. Any load failure falls back to the
        /// default photo icon decoded at 32 pixels high.
        /// </summary>
        static public BitmapSource CaptureImageThumbnail(string path, int height, bool isPackedIcon)
        {
            if (isPackedIcon == false)
            {
                if (string.IsNullOrEmpty(path))
                    return null;
                if (File.Exists(path) == false)
                    return null;
            }
            try
            {
                BitmapImage sourceBitmap = new BitmapImage();
                sourceBitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards and load errors surface inside this try.
                sourceBitmap.CacheOption = BitmapCacheOption.OnLoad;
                if (height != 0)
                    sourceBitmap.DecodePixelHeight = height;
                // Packed icons are given as paths relative to the application (for example
                // "/MyFamilyTree;component/Images/Male.png"); they resolve against its pack URI.
                sourceBitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                sourceBitmap.EndInit();
                // Freezing makes the bitmap usable from threads other than the one that created
                // it.
                sourceBitmap.Freeze();
                return sourceBitmap;
            }
            catch
            {
                // The fallback passes isPackedIcon true, which skips the file-existence check for
                // the relative icon path. If the icon itself fails there is nothing left to show.
                if (path == DefaultIcon)
                    return null;
                return CaptureImageThumbnail(DefaultIcon, 32, true);
            }
        }
    }
}

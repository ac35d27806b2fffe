// Stands in for the WPF map control's tile source. Tiles come from a tile server that cannot be
// reached here, so none is ever downloaded or drawn: DownloadCount stays 0 and
// ImageDownloadingProgress is never raised. The zoom limits are those of the usual web map tiles.
using System;
using System.Windows.Media.Imaging;

namespace WPFMapControl
{
	public static class TileGenerator
	{
		/// <summary>
		/// The deepest zoom level: at level z the world is 2^z tiles wide.
		/// </summary>
		public const int MaxZoom = 18;

		/// <summary>
		/// The folder that keeps downloaded tiles.
		/// </summary>
		public static string CacheFolder { get; set; }

		/// <summary>
		/// Whether aerial photos are shown instead of the street map.
		/// </summary>
		public static bool UseAerialPhotos { get; set; }

		/// <summary>
		/// The number of tiles still downloading.
		/// </summary>
		public static int DownloadCount
		{
			get { return 0; }
		}

#pragma warning disable 67
		public static event EventHandler<DownloadProgressEventArgs> ImageDownloadingProgress;
#pragma warning restore 67

		/// <summary>
		/// Brings a zoom level into the range 0 to <see cref="MaxZoom"/>.
		/// </summary>
		public static int GetValidZoom(int zoom)
		{
			return Math.Max(0, Math.Min(MaxZoom, zoom));
		}
	}
}

// Stands in for the WPF map control's map. It keeps the centre and zoom and answers the zoom
// commands, but draws no tiles, since the tile server cannot be reached.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFMapControl
{
	public class MapCanvas : Canvas
	{
		/// <summary>
		/// The width in pixels of one map tile.
		/// </summary>
		private const double TileSize = 256;

		private int _zoom;

		public MapCanvas()
		{
			CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, (s, e) => Zoom++, (s, e) => e.CanExecute = Zoom < TileGenerator.MaxZoom));
			CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, (s, e) => Zoom--, (s, e) => e.CanExecute = Zoom > 0));
		}

		/// <summary>
		/// The latitude at the middle of the map.
		/// </summary>
		public double Latitude { get; private set; }

		/// <summary>
		/// The longitude at the middle of the map.
		/// </summary>
		public double Longitude { get; private set; }

		public int Zoom
		{
			get { return _zoom; }
			set
			{
				_zoom = TileGenerator.GetValidZoom(value);
				ForceUpdate();
			}
		}

		public void Center(double latitude, double longitude, int zoom)
		{
			Latitude = latitude;
			Longitude = longitude;
			Zoom = zoom;
		}

		/// <summary>
		/// Centres the map and zooms in as far as the area (its size in degrees) still fits.
		/// </summary>
		public void Center(double latitude, double longitude, Size size)
		{
			// At zoom z the 360 degrees of longitude span TileSize * 2^z pixels.
			double degrees = Math.Max(size.Width, size.Height);
			double fit = Math.Min(ActualWidth, ActualHeight) * 360 / (TileSize * degrees);
			fit = Math.Min(fit, 1 << TileGenerator.MaxZoom);
			Center(latitude, longitude, fit > 1 ? (int)Math.Floor(Math.Log(fit, 2)) : 0);
		}

		/// <summary>
		/// A picture of the map as it is shown now.
		/// </summary>
		public ImageSource CreateImage()
		{
			var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
			bitmap.Render(this);
			bitmap.Freeze();
			return bitmap;
		}

		/// <summary>
		/// Draws the map again.
		/// </summary>
		public void ForceUpdate()
		{
			InvalidateVisual();
		}
	}
}

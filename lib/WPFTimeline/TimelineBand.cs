using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFTimeline
{
	/// <summary>
	/// The scale of a band: each column of the time axis covers <see cref="ColumnTimeWidth"/> in
	/// <see cref="ColumnPixelWidth"/> pixels.
	/// </summary>
	public class TimelineCalculator
	{
		internal TimelineCalculator()
		{
			ColumnTimeWidth = TimeSpan.FromDays(365.25);
			ColumnPixelWidth = 100;
		}

		public double ColumnPixelWidth { get; private set; }

		public TimeSpan ColumnTimeWidth { get; private set; }

		/// <summary>
		/// The horizontal distance in pixels from <paramref name="from"/> to <paramref name="to"/>.
		/// </summary>
		internal double Pixels(DateTime from, DateTime to)
		{
			return (to.Ticks - from.Ticks) * ColumnPixelWidth / ColumnTimeWidth.Ticks;
		}
	}

	/// <summary>
	/// Draws a time axis of one column per year along its bottom edge, and above it each event as
	/// a mark with its picture, title and description in the event's row.
	/// </summary>
	public class TimelineBand : FrameworkElement
	{
		private const double RowHeight = 70;

		private const double AxisHeight = 24;

		private const double LabelWidth = 220;

		private const double ImageSize = 32;

		private readonly TimelineTray _tray;

		private readonly Dictionary<string, ImageSource> _images = new Dictionary<string, ImageSource>();

		internal TimelineBand(TimelineTray tray)
		{
			_tray = tray;
			Calculator = new TimelineCalculator();
			ClipToBounds = true;
		}

		public TimelineCalculator Calculator { get; private set; }

		internal void ClearImages()
		{
			_images.Clear();
		}

		protected override void OnRender(DrawingContext dc)
		{
			double width = ActualWidth, height = ActualHeight;
			double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
			Brush ink = SystemColors.ControlTextBrush;
			var pen = new Pen(ink, 1);
			DateTime current = _tray.CurrentDateTime;
			double middle = width / 2;
			double axis = height - AxisHeight;

			dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));
			dc.DrawLine(pen, new Point(0, axis), new Point(width, axis));

			// One tick and label per year across the visible width.
			double yearsAside = middle / Calculator.ColumnPixelWidth + 1;
			int firstYear = Math.Max(DateTime.MinValue.Year, (int)(current.Year - yearsAside));
			int lastYear = Math.Min(DateTime.MaxValue.Year, (int)(current.Year + yearsAside));
			for (int year = firstYear; year <= lastYear; year++)
			{
				double x = middle + Calculator.Pixels(current, new DateTime(year, 1, 1));
				dc.DrawLine(pen, new Point(x, axis), new Point(x, axis + 6));
				dc.DrawText(Text(year.ToString(CultureInfo.CurrentCulture), ink, false, pixelsPerDip), new Point(x + 2, axis + 4));
			}

			foreach (TimelineEvent ev in _tray.TimelineEvents)
			{
				double x = middle + Calculator.Pixels(current, ev.StartDate);
				if (x < -LabelWidth || x > width)
					continue;
				double y = 4 + Math.Max(0, ev.RowOverride) * RowHeight;
				dc.DrawLine(pen, new Point(x, y), new Point(x, axis));
				dc.DrawEllipse(SystemColors.HighlightBrush, null, new Point(x, y + 6), 4, 4);

				double textX = x + 8;
				ImageSource image = Image(ev.EventImage);
				if (image != null)
				{
					dc.DrawImage(image, new Rect(textX, y, ImageSize, ImageSize));
					textX += ImageSize + 4;
				}
				FormattedText title = Text(ev.Title, ink, true, pixelsPerDip);
				dc.DrawText(title, new Point(textX, y));
				dc.DrawText(Text(ev.Description, ink, false, pixelsPerDip), new Point(textX, y + title.Height));
			}
		}

		private FormattedText Text(string text, Brush brush, bool bold, double pixelsPerDip)
		{
			var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
				new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
				SystemFonts.MessageFontSize, brush, pixelsPerDip);
			formatted.MaxTextWidth = LabelWidth - ImageSize;
			formatted.MaxLineCount = 1;
			formatted.Trimming = TextTrimming.CharacterEllipsis;
			return formatted;
		}

		/// <summary>
		/// The picture at the given path, read once; null for no path or a file that cannot be read.
		/// </summary>
		private ImageSource Image(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			ImageSource image;
			if (!_images.TryGetValue(path, out image))
			{
				try
				{
					if (File.Exists(path))
					{
						var bitmap = new BitmapImage();
						bitmap.BeginInit();
						bitmap.CacheOption = BitmapCacheOption.OnLoad;
						bitmap.DecodePixelWidth = (int)ImageSize;
						bitmap.UriSource = new Uri(Path.GetFullPath(path));
						bitmap.EndInit();
						bitmap.Freeze();
						image = bitmap;
					}
				}
				catch (Exception e) when (e is IOException || e is NotSupportedException || e is UnauthorizedAccessException)
				{
					image = null;
				}
				_images[path] = image;
			}
			return image;
		}
	}
}

using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A small picture of the person it is bound to: the avatar photo, or else the default image
	/// for the person's gender, a file beside the program named by DefaultFileNameTemplate
	/// ({0} = gender).
	/// </summary>
	public class ThumbnailImage : Image
	{
		public string DefaultFileNameTemplate { get; set; }

		public ThumbnailImage()
		{
			DataContextChanged += (sender, e) => Update();
		}

		private void Update()
		{
			var person = DataContext as Person;
			string path = null;
			if (person != null)
				path = person.HasPrimaryImage ? person.PrimaryImage
					: Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(DefaultFileNameTemplate, person.Biology.Gender));

			if (path == null || !File.Exists(path))
			{
				Source = null;
				return;
			}

			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.UriSource = new Uri(path);
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.DecodePixelHeight = 32;
			bitmap.EndInit();
			Source = bitmap;
		}
	}
}

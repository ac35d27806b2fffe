// Stands in for the WPF webcam capture library. A webcam is a device reached through the Windows
// video capture drivers, which are not here: no camera is found, so Start reports failure and the
// image is never filled.
using System;
using System.Windows.Controls;

namespace WPFWebcam
{
	public class Webcam : IDisposable
	{
		private Image _image;

		/// <summary>
		/// Sets the image that shows the camera's picture.
		/// </summary>
		public void CreateWebcam(Image image)
		{
			_image = image;
		}

		/// <summary>
		/// Starts showing the camera's picture; false when there is no camera to start.
		/// </summary>
		public bool Start()
		{
			return false;
		}

		/// <summary>
		/// Stops the camera; the last picture stays in the image.
		/// </summary>
		public void Stop()
		{
			// No camera was started, so there is nothing to stop.
		}

		/// <summary>
		/// Shows the camera's source settings; with no camera there is nothing to show.
		/// </summary>
		public void Source()
		{
			// No camera, so no settings to show.
		}

		public void Dispose()
		{
			Stop();
			_image = null;
		}
	}
}

/*
 * Backs the map view of places: it fills a list with every place text found in the family data,
 * and choosing an entry searches for it and centres the map on the result. The shared
 * TileGenerator feeds a download progress bar, and the zoom commands are caught in preview so a
 * snapshot of the map can be animated while the map's own zoom runs. A satellite toggle switches
 * the credits, re-checks the zoom and redraws the map. The list is rebuilt and the internet check
 * refreshed whenever visibility changes while this view is current.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using WPFMapControl;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Xml.Schema;
using System.Windows.Media.Imaging;
using System.Threading;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Interaction logic for Places.xaml
	/// </summary>
	public sealed partial class Places
	{
		/// <summary>
		/// Peak number of pending tile downloads in the current burst, used to scale the progress
		/// bar; -1 means no burst is being tracked.
		/// </summary>
		int _maxDownload = -1;
		public Places()
		{
			// The cache folder and progress handler are set on the shared TileGenerator before
			// InitializeComponent, so they are in place before the map control is created.
			TileGenerator.CacheFolder = FoldersManager.GetLocalApplicationDataPath("Cache");
			TileGenerator.ImageDownloadingProgress += OnImageDownloadingProgress;

			InitializeComponent();

			SearchMarker.DataContext = new SearchResult(1);
			CommandManager.AddPreviewExecutedHandler(this, PreviewExecuteCommand);
			Navigation.SatToggle.Unchecked += SatToggle_Unchecked;
			Navigation.SatToggle.Checked += SatToggle_Checked;
		}
		
		void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.ShowDiagramView();
		}

		void OnHyperlinkRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			InternetHelper.SearchWeb(e.Uri.AbsoluteUri);
		}
		
		void OnImageDownloadingProgress(object sender, System.Windows.Media.Imaging.DownloadProgressEventArgs e)
		{
			// The progress event can come from a download thread, so the call is posted again onto
			// the UI thread and the same method then runs there.
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				Action act = null;
				this.Dispatcher.BeginInvoke(act = delegate
				{
					OnImageDownloadingProgress(sender, e);
				}, null);
			}
			else if (TileGenerator.DownloadCount == 0)
			{
				progress.Visibility = Visibility.Hidden;
				_maxDownload = -1;
			}
			else
			{
				// Record max downloads
				if (_maxDownload < TileGenerator.DownloadCount)
				{
					_maxDownload = TileGenerator.DownloadCount;
				}

				progress.Value = 100.0 - TileGenerator.DownloadCount * 100.0 / _maxDownload;
				progress.Visibility = Visibility.Visible;
			}
		}
		
		void OnSearchControlNavigate(object sender, NavigateEventArgs e)
		{
			CheckInternet();
			if (e.Result == null)
			{
				SearchMarker.Visibility = Visibility.Hidden;
			}
			else
			{
				SearchMarker.Visibility = Visibility.Visible;
				TileCanvas.Focus();
				Size size = e.Result.Size;
				// If the result has no size, the map keeps its current zoom; otherwise it fits the
				// map to the result's size.
				if (size.IsEmpty)
				{
					TileCanvas.Center(e.Result.Latitude, e.Result.Longitude, TileCanvas.Zoom);
				}
				else
				{
					TileCanvas.Center(e.Result.Latitude, e.Result.Longitude, e.Result.Size);
				}
			}
			// Runs for a null result too, so the hidden marker drops its old result.
			SearchMarker.DataContext = e.Result;
		}

		/// <summary>
		/// Hides the zoom animation panel after it finishes the animation.
		/// </summary>
		void OnZoomStoryboardCompleted(object sender, EventArgs e)
		{
			zoomGrid.Visibility = Visibility.Hidden;
			zoomImage.Source = null;
		}

		/// <summary>
		/// The handler does not mark the event handled, so the zoom command still runs after the
		/// animation starts. The bounds checks skip the animation when the zoom is already at 0 or
		/// at MaxZoom.
		/// </summary>
		void PreviewExecuteCommand(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Command == NavigationCommands.DecreaseZoom)
			{
				if (TileCanvas.Zoom > 0) StartZoom("ZoomOut", 1);
			}

			else if (e.Command == NavigationCommands.IncreaseZoom)
			{
				if (TileCanvas.Zoom < TileGenerator.MaxZoom) StartZoom("ZoomIn", 0.5);
			}
		}
		
		void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The handler runs on both show and hide, so the list is only refreshed while Places
			// is the current view.
			if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.Places) {
				UpdateList();
				CheckInternet();
			}
		}

		void PlacesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string str;
			if (PlacesList.SelectedItem != null)
			{
				str = PlacesList.SelectedItem.ToString();
			}
			else
			{
				return;
			}
			
			if (!string.IsNullOrWhiteSpace(str))
			{
				sc.Search(str);
			}
		}
		
		void ExportPlacesButton_Click(object sender, RoutedEventArgs e)
		{
			ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
			ApplicationViewManager.Instance.CurrentView = ApplicationViewManager.ApplicationView.PlacesReport;
		}

		void SatToggle_Unchecked(object sender, RoutedEventArgs e)
		{
			OsmCredits.Visibility = Visibility.Visible;
			SatCredits.Visibility = Visibility.Collapsed;
			// After a layer switch, the current zoom is passed through GetValidZoom before the
			// forced redraw.
			TileCanvas.Zoom = TileGenerator.GetValidZoom(TileCanvas.Zoom);
			TileCanvas.ForceUpdate();
		}

		void SatToggle_Checked(object sender, RoutedEventArgs e)
		{
			OsmCredits.Visibility = Visibility.Collapsed;
			SatCredits.Visibility = Visibility.Visible;
			TileCanvas.Zoom = TileGenerator.GetValidZoom(TileCanvas.Zoom);
			TileCanvas.ForceUpdate();
		}

		void CheckInternet()
		{
			NoInternet.Visibility = InternetHelper.CheckInternet() ? Visibility.Collapsed : Visibility.Visible;
		}

		void StartZoom(string name, double scale)
		{
			zoomGrid.Visibility = Visibility.Visible;
			// A new ScaleTransform makes each animation start from an unscaled grid. The image is
			// a snapshot of the current map that the named storyboard animates, and
			// OnZoomStoryboardCompleted clears it.
			zoomGrid.RenderTransform = new ScaleTransform();
			zoomImage.Source = TileCanvas.CreateImage();
			zoomRectangle.Width = TileCanvas.ActualWidth * scale;
			zoomRectangle.Height = TileCanvas.ActualHeight * scale;
			((Storyboard)zoomGrid.FindResource(name)).Begin();
		}
		
		public void UpdateList()
		{
			IEnumerable<string> named = from person in Data.Instance.People
			                            from fact in person.AllFacts
			                            where !string.IsNullOrWhiteSpace(fact.PlaceDetails.Description)
			                            select fact.PlaceDetails.Description;
			IEnumerable<string> common = from person in Data.Instance.People
			                             from fact in person.AllFacts
			                             from address in fact.Addresses.Addresses
			                             where !string.IsNullOrWhiteSpace(address.ShortSummary)
			                             select address.ShortSummary;
			
			// Union drops duplicates, so a place found both as a description and as an address
			// summary is listed once, in its first position.
			IEnumerable<string> allPlaces = named.Union(common);
			this.PlacesList.Items.Clear();
			foreach (string plc in allPlaces)
			{
				this.PlacesList.Items.Add(plc);
			}
		}
	}
}

/*
 * A WPF user control that exposes a bindable map canvas and lets the user switch map tiles between
 * two sources. Toggling flips a static flag on TileGenerator, points its cache at a
 * source-specific local folder and resets the zoom slider's upper limit from
 * TileGenerator.MaxZoom.
 */
using System.Windows;
using System.Windows.Controls;
using WPFMapControl;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for NavigationControls.xaml
    /// </summary>
    public sealed partial class NavigationControls : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so the hosting XAML can bind the map this control
        /// drives.
        /// </summary>
        public static readonly DependencyProperty MapProperty =
            DependencyProperty.Register(nameof(Map), typeof(MapCanvas), typeof(NavigationControls));

        public MapCanvas Map { get { return (MapCanvas)GetValue(MapProperty); } set { SetValue(MapProperty, value); } }

        public NavigationControls()
        {
            InitializeComponent();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Inverts the shared static flag on every call instead of reading the button's own
            // checked state.
            TileGenerator.UseAerialPhotos = !TileGenerator.UseAerialPhotos;
            if(TileGenerator.UseAerialPhotos)
            {
                // The two sources use different cache subfolders, so tiles from one are kept apart
                // from the other.
                TileGenerator.CacheFolder = FoldersManager.GetLocalApplicationDataPath("Tiles/Satellite");

                ZoomSlider.Maximum = TileGenerator.MaxZoom;
            }
            else
            {
                TileGenerator.CacheFolder = FoldersManager.GetLocalApplicationDataPath("Tiles/OpenStreetMaps");
                ZoomSlider.Maximum = TileGenerator.MaxZoom;
            }
        }
    }
}

/*
 * Shows a window that steps through photo file paths one image at a time, with a caption and a
 * position counter. Callers fill Photos and Captions with matching indexes, then call Start to
 * load the first photo. Mouse clicks, arrow keys and buttons move one shared index that wraps at
 * both ends, and each load sets the image, caption and counter text, then runs a short fade-in.
 * CloseSlideShow detaches handlers, drops the image, clears both lists, requests a garbage
 * collection and closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for Slideshow.xaml
    /// </summary>
    public sealed partial class Slideshow : Window
    {
        private readonly List<string> _photos;
        /// <summary>
        /// Gets the list of photos filepaths.
        /// </summary>
        /// <value>The photos.</value>
        public List<string> Photos
        {
            get { return _photos; }
        }
        
        /// <summary>
        /// Read with the same index as Photos, so it needs at least as many entries as Photos; a
        /// null or empty entry makes the file name show instead.
        /// </summary>
        private readonly List<string> _captions;
        /// <summary>
        /// Gets the list of captions.
        /// </summary>
        /// <value>The captions.</value>
        public List<string> Captions
        {
            get { return _captions; }
        }
        
        /// <summary>
        /// Index of the photo on screen, kept between 0 and Photos.Count - 1 by the navigation
        /// handlers.
        /// </summary>
        private int _counter = 0;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Slideshow"/> class.
        /// </summary>
        public Slideshow()
        {
            _photos = new List<string>();
            _captions = new List<string>();
            InitializeComponent();
            FlowDirection = LocalizationManager.CurrentUIFlowDirection;
        }
        
        #region Controls events
        
        // Close slideshow
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseSlideShow();
        }
        
        // Navigate with mouse buttons
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Left is checked first, so pressing both buttons at once advances.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                NextButton_Click(sender, e);
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                PreviousButton_Click(sender, e);
            }
        }
        
        // Previous photo
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // With zero or one photo there is nowhere to move, so the index is not changed and
            // nothing is reloaded.
            if (Photos.Count <= 1)
            {
                return;
            }
            
            _counter--;
            
            if (_counter < 0)
            {
                // Wraps backwards: with 5 photos, going back from index 0 gives -1, which becomes
                // 4.
                _counter = Photos.Count - 1;
            }
            
            LoadPhoto();
        }
        
        // Next photo
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (Photos.Count <= 1)
            {
                return;
            }
            
            _counter++;
            // Wraps forwards: with 5 photos, index 4 becomes 5, which resets to 0.
            if (_counter == Photos.Count)
            {
                _counter = 0;
            }
            LoadPhoto();
        }
        
        // Key down
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.I:
                    ToggleInfoPanel();
                    break;
                case Key.Right:
                    NextButton_Click(sender, e);
                    break;
                case Key.Left:
                    PreviousButton_Click(sender, e);
                    break;
                case Key.Escape:
                    CloseSlideShow();
                    break;
            }
            // Every key is marked handled, including keys the switch ignores.
            e.Handled = true;
        }
        #endregion
        
        // Load photo
        private void LoadPhoto()
        {
            // The file is loaded through the thumbnail helper rather than read directly.
            CurrentImage.Source = PhotoThumbnailHelper.CaptureImageThumbnail(Photos[_counter], 1080, false);
            Caption.Text = string.IsNullOrEmpty(Captions[_counter]) ? Path.GetFileName(Photos[_counter]) : Captions[_counter];
            // Shown one-based: index 0 of 5 photos passes 1 and 5 to the localized format.
            Counter.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Localize.Slideshow_CurrentImageCounter, _counter + 1, Photos.Count);
            FadeIn();
        }
        
        /// <summary>
        /// Start the slideshow at the first photo.
        /// </summary>
        public void Start()
        {
            _counter = 0;
            // Prevents indexing an empty list; the index is still reset, so a later refill starts
            // at the first photo.
            if (Photos.Count > 0)
            {
                LoadPhoto();
            }
        }
        
        private void ToggleInfoPanel()
        {
            // Hidden keeps the panel's layout space, so the image does not shift when the panel is
            // toggled.
            NavigationPanel.Visibility = (NavigationPanel.IsVisible) ? Visibility.Hidden : Visibility.Visible;
        }
        
        // Animations
        private void FadeIn()
        {
            var fadeInStoryboard = new Storyboard();
            var duration = new TimeSpan(0, 0, 0, 0, 500);
            
            // Opacity rises from 0.2 rather than 0, so the new photo never fully disappears during
            // its 500 ms fade.
            var doubleAnimation = new DoubleAnimation { From = 0.2, To = 1.0, Duration = new Duration(duration) };
            
            Storyboard.SetTargetName(doubleAnimation, CurrentImage.Name);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));
            fadeInStoryboard.Children.Add(doubleAnimation);
            
            // Passing this window lets the target name set above resolve within this window's name
            // scope.
            fadeInStoryboard.Begin(this);
        }
        #region Closing the slideshow
        private void CloseSlideShow()
        {
            // Remove events
            PreviousButton.MouseDown -= PreviousButton_Click;
            NextButton.MouseDown -= NextButton_Click;
            
            // Release large memory objects
            CurrentImage.Source = null;
            
            CurrentImage.MouseDown -= Image_MouseDown;
            
            // Remove image from main grid
            SlideshowGrid.Children.Remove(CurrentImage);
            // The navigation and key handlers are removed before this, because LoadPhoto would
            // otherwise dereference the null image.
            CurrentImage = null;
            
            // Stop keyboard listening
            KeyDown -= Window_KeyDown;
            MouseLeave -= CloseButton_Click;
            
            // After clearing, Start loads nothing until the lists are filled again.
            _photos.Clear();
            _captions.Clear();
            
            // Release memory
            GarbageCollectorHelper.CollectGarbage();
            
            Close();
        }

        #endregion
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telvozo.MyFamilyTreeLocalization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for FullScreenVideoPlayer.xaml
    /// </summary>
    public sealed partial class FullScreenVideoPlayer
    {
        #region Global variables

        private readonly DispatcherTimer timer;
        private double previousVolume;

        #endregion

        /// <summary>
        /// Gets or sets the video.
        /// </summary>
        /// <value>The video.</value>
        public AudioVideo Video { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullScreenVideoPlayer"/> class.
        /// </summary>
        public FullScreenVideoPlayer()
        {
            // These handlers are attached to static events, so the manager keeps this window
            // reachable after it closes.
            FoldersManager.TemporaryDataFolderClearedEvent += TemporaryDataFolder_ClearedEvent;
            #region Manage the ribbon Play media button

            //Look for events happening in the task bar
            TaskBarManager.PlayButton_ClickEvent += PlayButton_ClickEvent;
            TaskBarManager.PauseButton_ClickEvent += PauseButton_ClickEvent;

            #endregion

            InitializeComponent();

            #region Initialize the timer

            // The tick refreshes the bar and the time ten times a second and keeps running for the
            // window's whole life, even while paused.
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += TimerTick;
            timer.Start();

            // We apply the flow direction of the current culture to our window
            this.FlowDirection = LocalizationManager.CurrentUIFlowDirection;

            #endregion
        }

        #region Raise family events from the ribbon toolbar or the task bar

        /// <summary>
        /// Ribbon pause media event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void PauseButton_ClickEvent(object sender, EventArgs e)
        {
            // The task bar events reach every player that subscribed, so only a visible window
            // reacts.
            if (IsVisible)
                PauseControls();
        }

        /// <summary>
        /// Ribbon play media event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void PlayButton_ClickEvent(object sender, EventArgs e)
        {
            if (IsVisible)
                PlayControls();
        }

        /// <summary>
        /// Exit the media player
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Stop the music and close the window
            myMediaElement.Source = null;
            this.Close();
        }

        /// <summary>
        /// Exit the media player
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Stop the music and close the window
            if (e.Key == Key.Escape)
            {
                // Clearing the source releases the media before the window closes.
                myMediaElement.Source = null;
                this.Close();
            }

            // Every key is marked handled, not only Escape, so no key press reaches other
            // handlers.
            e.Handled = true;
        }
        /// <summary>
        /// Stop the media when the temporary data folder has been cleared
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void TemporaryDataFolder_ClearedEvent(object sender, EventArgs e)
        {
            // Stop the music
            myMediaElement.Source = null;
        }

        #endregion
        
        #region Display information and control the slider

        /// <summary>
        /// Timer tick
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void TimerTick(object sender, EventArgs e)
        {
            Progress.Value = myMediaElement.Position.TotalSeconds;

            // Position is read once so the minutes and seconds below come from the same instant;
            // reading it twice while playing could mix two moments.
            TimeSpan span = myMediaElement.Position;

            double minutes = Math.Truncate(span.TotalMinutes);
            // Seconds are what is left after the whole minutes, so 125.7 s gives minutes 2 and
            // seconds 5, shown as "02:05". Minutes are not wrapped into hours, so 75 minutes shows
            // as "75:00".
            double seconds = Math.Truncate(span.TotalSeconds - minutes * 60);

            string minute;
            string second;

            // A leading zero is added by hand because the numbers are doubles concatenated as
            // text; 2 becomes "02", while 12 stays "12".
            if (minutes < 10)
                minute = "0";
            else
                minute = string.Empty;

            if (seconds < 10)
                second = "0";
            else
                second = string.Empty;

            // We check if we know the total duration of the video
            if (myMediaElement.NaturalDuration.HasTimeSpan)
            {
                // Reproduction duration
                TimeSpan totalTime = myMediaElement.NaturalDuration.TimeSpan;

                double totalMinutes = Math.Truncate(totalTime.TotalMinutes);
                double totalSeconds = Math.Truncate(totalTime.TotalSeconds - totalMinutes * 60);

                string totalMinute;
                string totalSecond;

                if (totalMinutes < 10)
                    totalMinute = "0";
                else
                    totalMinute = string.Empty;

                if (totalSeconds < 10)
                    totalSecond = "0";
                else
                    totalSecond = string.Empty;

                // Both labels are only refreshed once the duration is known, so before the media
                // opens the elapsed time stays at its last value even though the progress bar
                // moves.
                Time.Text =  minute + minutes + ":" + second + seconds;

                Total.Text =   totalMinute + totalMinutes + ":" + totalSecond + totalSeconds;
            }
        }

        #endregion

        #region Media events

        /// <summary>
        /// Process a click on the video reader
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void MyMediaElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // If the play button is visible, we can assume that we may want to restart the media from the beginning (play button)
            if (PlayButton.IsVisible)
            {
                PlayControls();
            }
            // If the pause button is visible, we pause the media (pause button)
            else if (PauseButton.IsVisible)
            {
                PauseControls();
            }
        }

        /// <summary>
        /// Ribbon play media event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void OnMouseDownPlayMedia(object sender, MouseButtonEventArgs e)
        {
            PlayControls();
        }

        /// <summary>
        /// Ribbon pause media event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void OnMouseDownPauseMedia(object sender, MouseButtonEventArgs e)
        {
            PauseControls();
        }

        /// <summary>
        /// Ribbon stop media event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void OnMouseDownStopMedia(object sender, MouseButtonEventArgs e)
        {
            StopControls();
        }

        /// <summary>
        /// Process the media is opened event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void Element_MediaOpened(object sender, EventArgs e)
        {
            // Hide the 'media failed' part
            MediaFailed.Visibility = Visibility.Collapsed;
            // The note image stands in for the picture when the clip has no video track.
            AudioOnly.Visibility = myMediaElement.HasVideo ? Visibility.Collapsed : Visibility.Visible;

            // Opening the media ends in the stopped state, so with manual loading the clip waits
            // for the user instead of starting on its own.
            StopControls();
        }

        /// <summary>
        /// Process the media end event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void Element_MediaEnded(object sender, EventArgs e)
        {
            // Reset the media
            StopControls();
        }

        /// <summary>
        /// Process the media failed event
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void Element_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Show the 'media failed' part
            AudioOnly.Visibility = Visibility.Collapsed;
            MediaFailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Media failed mouse down event
        /// Allow the user to search internet
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void MediaFailed_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This opens a page that compares audio formats so the user can see which formats can
            // be played.
            InternetHelper.SearchWeb("http://en.wikipedia.org/wiki/Comparison_of_audio_formats");
        }

        #endregion

        #region The volume

        /// <summary>
        /// Mouse down event to stop the sound
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void OnMouseDownSpeaker(object sender, MouseButtonEventArgs e)
        {
            // The slider value is kept so that unmuting restores it; setting the slider to 0 then
            // fires ChangeMediaVolume, which also swaps the icons.
            previousVolume = volumeSlider.Value;
            volumeSlider.Value = 0;
            MuteButton.Visibility = Visibility.Visible;
            SpeakerButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mouse down event to restart the sound
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void OnMouseDownMute(object sender, MouseButtonEventArgs e)
        {
            // If the speaker was never clicked, previousVolume is still 0, so this restores
            // silence and ChangeMediaVolume keeps the mute icon shown.
            volumeSlider.Value = previousVolume;
            MuteButton.Visibility = Visibility.Collapsed;
            SpeakerButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Change media volume according to the slider value
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void ChangeMediaVolume(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider runs 0 to 100 while MediaElement volume runs 0 to 1, so 50 becomes 0.5.
            myMediaElement.Volume = volumeSlider.Value / 100;
            // ValueChanged fires while the XAML is still loading, when the buttons declared before
            // the slider may not exist yet; the check avoids using them then.
            if (MuteButton != null && SpeakerButton != null)
            {
                if (volumeSlider.Value == 0)
                {
                    MuteButton.Visibility = Visibility.Visible;
                    SpeakerButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MuteButton.Visibility = Visibility.Collapsed;
                    SpeakerButton.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion

        #region Mouse click on the slider

        /// <summary>
        /// Mouse down on the slider. Change the media position in consequence
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The parameters of the event</param>
        private void Progress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get the position we clicked in the slider
            System.Windows.Point p = e.GetPosition(Progress);

            // Reproduction duration
            System.Windows.Duration totalTime = myMediaElement.NaturalDuration;

            // If we have found the total duration, we can proceed
            if (!totalTime.HasTimeSpan)
                return;

            // Get the media position in seconds
            double mediaPosition = p.X * myMediaElement.NaturalDuration.TimeSpan.TotalSeconds / (Progress.ActualWidth - Progress.Margin.Left);

            // Set the right position for the slider and the media
            Progress.Value = mediaPosition;
            // Setting Position moves the media even while paused or stopped; the next tick then
            // reads the new position back into the bar and the label.
            myMediaElement.Position = TimeSpan.FromSeconds(mediaPosition);
        }

        #endregion

        #region Play, stop or pause the media

        /// <summary>
        /// Media stop
        /// </summary>
        private void StopControls()
        {
            // Reset the Play/Pause buttons
            PlayButton.Visibility = Visibility.Visible;
            PauseButton.Visibility = Visibility.Collapsed;

            // Stop rewinds to the start, which is why a click on the picture after a stop or the
            // end replays from the beginning.
            myMediaElement.Stop();

            // Reset the display
            Progress.Value = 0;
            Time.Text = "00:00";
        }

        /// <summary>
        /// Media play
        /// </summary>
        private void PlayControls()
        {
            // Change the media progress position to set the right duration
            if (!myMediaElement.NaturalDuration.HasTimeSpan)
                return;
            // The bar's maximum is only set here, so until the first play the bar keeps its
            // default range while the tick writes seconds into it.
            Progress.Maximum = myMediaElement.NaturalDuration.TimeSpan.TotalSeconds;

            // Change the Play/Pause buttons
            PlayButton.Visibility = Visibility.Collapsed;
            PauseButton.Visibility = Visibility.Visible;
            myMediaElement.Play();
        }

        /// <summary>
        /// Media pause
        /// </summary>
        private void PauseControls()
        {
            // Change the Play/Pause buttons
            PauseButton.Visibility = Visibility.Collapsed;
            PlayButton.Visibility = Visibility.Visible;

            myMediaElement.Pause();
        }

        #endregion
    }
}

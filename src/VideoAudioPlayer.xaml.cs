/*
 * A WPF user control that plays one audio or video source through a MediaElement. It provides
 * play, pause and stop, a clickable seek bar, elapsed and total time labels, and volume with mute.
 * StopControls, PlayControls and PauseControls change the playback state and also set which of the
 * Play and Pause buttons is shown; the click, taskbar and media events all go through them. A 100
 * ms DispatcherTimer reads the playback position to move the seek bar and update the time labels.
 * The timer runs only while one of the two audio/video views is current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Telvozo.MyFamilyTree.Xml;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class VideoAudioPlayer : UserControl
    {
        /// <summary>
        /// Reads the playback position on each tick; it is stopped whenever the current view is not
        /// an audio/video view.
        /// </summary>
        private readonly DispatcherTimer timer;

        public VideoAudioPlayer()
        {
            InitializeComponent();

            // The timer starts before any media is set, so until a source opens, its ticks read a
            // zero position and leave both labels unchanged.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += TimerTick;
            timer.Start();

            // These handlers are registered on static managers, so they fire for every instance of
            // this control.
            FoldersManager.TemporaryDataFolderClearedEvent += ReleaseResources;
            TaskBarManager.PauseButton_ClickEvent += PauseButton_ClickEvent;
            TaskBarManager.PlayButton_ClickEvent += PlayButton_ClickEvent;
            // Starts in the stopped state: Play button shown, Pause hidden, progress at zero.
            StopControls();
        }

        private void PauseButton_ClickEvent(object sender, EventArgs e)
        {
            // The taskbar events reach every player, so only a visible one reacts.
            if (IsVisible)
            {
                PauseControls();
            }
        }

        private void PlayButton_ClickEvent(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                PlayControls();
            }
        }

        private void ReleaseResources(object sender, EventArgs e)
        {
            myMediaElement.Source = null;
        }

        /// <summary>
        /// The slider value saved by OnMouseDownSpeaker and restored by OnMouseDownMute; it is zero
        /// until the speaker is first clicked.
        /// </summary>
        private double previousVolume;

        private void TimerTick(object sender, EventArgs e)
        {
            // Progress is measured in seconds; PlayControls sets its Maximum to the total length
            // in seconds.
            Progress.Value = myMediaElement.Position.TotalSeconds;
            TimeSpan elapsedTimeSpan = myMediaElement.Position;
            // Splits the position into whole minutes and leftover whole seconds, e.g. 125.7 s
            // gives 2 minutes and 5 seconds. There is no hours field, so 75 minutes shows as 75.
            double elapsedTimeMinutes = Math.Truncate(elapsedTimeSpan.TotalMinutes);
            double elapsedTimeSeconds = Math.Truncate(elapsedTimeSpan.TotalSeconds - elapsedTimeMinutes * 60);
            string secondsCorrection = string.Empty;
            string elapsedTimeCorrection = string.Empty;
            // Values below 10 get ZeroNumberTimeCharacter in front to pad them to two digits.
            if (elapsedTimeSeconds < 10)
            {
                secondsCorrection = AppResources.ZeroNumberTimeCharacter;
            }
            if (elapsedTimeMinutes < 10)
            {
                elapsedTimeCorrection = AppResources.ZeroNumberTimeCharacter;
            }
            Duration naturalDuration = myMediaElement.NaturalDuration;
            // Both labels change only once the length is known, so before then Time keeps the text
            // that StopControls set.
            if (naturalDuration.HasTimeSpan)
            {
                TimeSpan totalTimeSpan = myMediaElement.NaturalDuration.TimeSpan;
                double totalTimeMinutes = Math.Truncate(totalTimeSpan.TotalMinutes);
                double totalTimeSeconds = Math.Truncate(myMediaElement.NaturalDuration.TimeSpan.TotalSeconds - totalTimeMinutes * 60);
                string totalSecondsCorrection = string.Empty;
                string totalTimeCorrection = string.Empty;
                if (totalTimeSeconds < 10)
                {
                    totalSecondsCorrection = AppResources.ZeroNumberTimeCharacter;
                }
                if (totalTimeMinutes < 10)
                {
                    totalTimeCorrection = AppResources.ZeroNumberTimeCharacter;
                }
                Time.Text = string.Concat(elapsedTimeCorrection, elapsedTimeMinutes, AppResources.TimeSeparator, secondsCorrection, elapsedTimeSeconds);
                Total.Text = string.Concat(totalTimeCorrection, totalTimeMinutes, AppResources.TimeSeparator, totalSecondsCorrection, totalTimeSeconds);
            }
        }

        /// <summary>
        /// Reads the current application view rather than the new visibility value. The person and
        /// family audio/video views keep the timer running; any other view stops playback, drops
        /// the source and hides the failure notice.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonAudioAndVideoView)
            {
                timer.Start();
            }
            else
            {
                if (ApplicationViewManager.Instance.CurrentView != ApplicationViewManager.ApplicationView.FamilyAudioVideoView)
                {
                    timer.Stop();
                    StopControls();
                    myMediaElement.Source = null;
                    MediaFailed.Visibility = Visibility.Collapsed;
                }
                else
                {
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Clicking the media toggles it, using the visible button as the current state.
        /// </summary>
        private void MyMediaElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (PlayButton.IsVisible)
            {
                PlayControls();
            }
            else
            {
                if (PauseButton.IsVisible)
                {
                    PauseControls();
                }
            }
        }

        private void OnMouseDownPlayMedia(object sender, MouseButtonEventArgs e)
        {
            PlayControls();
        }

        private void OnMouseDownPauseMedia(object sender, MouseButtonEventArgs e)
        {
            PauseControls();
        }

        private void OnMouseDownStopMedia(object sender, MouseButtonEventArgs e)
        {
            StopControls();
        }

        /// <summary>
        /// Shows the audio-only marker when the source has no video, then returns to the stopped
        /// state at position zero.
        /// </summary>
        private void Element_MediaOpened(object sender, EventArgs e)
        {
            MediaFailed.Visibility = Visibility.Collapsed;
            AudioOnly.Visibility = myMediaElement.HasVideo ? Visibility.Collapsed : Visibility.Visible;
            StopControls();
        }

        private void Element_MediaEnded(object sender, EventArgs e)
        {
            StopControls();
        }

        private void Element_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            AudioOnly.Visibility = Visibility.Collapsed;
            MediaFailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops this player and opens a window owned by the hosting window, with the same source
        /// and volume. Scrubbing is enabled only for video. Because this player was just stopped,
        /// playback in the new window starts from the beginning.
        /// </summary>
        private void FullScreen_Click(object sender, MouseButtonEventArgs e)
        {
            StopControls();
            FullScreenVideoPlayer fullScreenVideoPlayer = new FullScreenVideoPlayer();
            fullScreenVideoPlayer.myMediaElement.ScrubbingEnabled = myMediaElement.HasVideo;
            fullScreenVideoPlayer.myMediaElement.Source = myMediaElement.Source;
            fullScreenVideoPlayer.myMediaElement.Stop();
            fullScreenVideoPlayer.volumeSlider.Value = volumeSlider.Value;
            fullScreenVideoPlayer.Owner = Window.GetWindow(this);
            fullScreenVideoPlayer.Show();
        }

        /// <summary>
        /// Clicking the failure notice starts a web search using a resource string.
        /// </summary>
        private void MediaFailed_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InternetHelper.SearchWeb(AppResources.SearchWeb);
        }

        /// <summary>
        /// Mutes by saving the volume and setting the slider to zero. The slider change runs
        /// ChangeMediaVolume, which sets the volume and shows the Mute button.
        /// </summary>
        private void OnMouseDownSpeaker(object sender, MouseButtonEventArgs e)
        {
            previousVolume = volumeSlider.Value;
            MuteButton.Visibility = Visibility.Visible;
            SpeakerButton.Visibility = Visibility.Collapsed;
            volumeSlider.Value = 0;
        }

        private void OnMouseDownMute(object sender, MouseButtonEventArgs e)
        {
            SpeakerButton.Visibility = Visibility.Visible;
            MuteButton.Visibility = Visibility.Collapsed;
            volumeSlider.Value = previousVolume;
        }

        /// <summary>
        /// Can run while InitializeComponent is still setting the slider's first value, before the
        /// named elements are assigned, which is why they are null-checked.
        /// </summary>
        private void ChangeMediaVolume(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (myMediaElement == null)
            {
                return;
            }
            // MediaElement.Volume runs from 0 to 1, so a slider value of 50 becomes 0.5.
            myMediaElement.Volume = volumeSlider.Value / 100;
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

        /// <summary>
        /// Maps the click X onto the media length. With a 200 s clip, a bar 410 wide with a left
        /// margin of 10, and a click at X 100: 100 × 200 / 400 = 50 s.
        /// </summary>
        private void Progress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(Progress);
            if (myMediaElement.NaturalDuration.HasTimeSpan)
            {
                double secondsSelected = point.X * myMediaElement.NaturalDuration.TimeSpan.TotalSeconds / (Progress.ActualWidth - Progress.Margin.Left);
                myMediaElement.Position = TimeSpan.FromSeconds(secondsSelected);
                Progress.Value = secondsSelected;
            }
        }

        private void StopControls()
        {
            myMediaElement.Stop();
            PlayButton.Visibility = Visibility.Visible;
            PauseButton.Visibility = Visibility.Collapsed;
            Progress.Value = 0;
            Time.Text = AppResources.TemporaryStringPlay;
        }

        /// <summary>
        /// Does nothing until the media has opened and reports a length; Maximum is set here so
        /// that the full bar spans the whole clip.
        /// </summary>
        public void PlayControls()
        {
            Duration duration = myMediaElement.NaturalDuration;
            if (duration.HasTimeSpan)
            {
                Progress.Maximum = myMediaElement.NaturalDuration.TimeSpan.TotalSeconds;
                PlayButton.Visibility = Visibility.Collapsed;
                PauseButton.Visibility = Visibility.Visible;
                myMediaElement.Play();
            }
        }

        /// <summary>
        /// Unlike PlayControls, this swaps the buttons and pauses without checking that the media
        /// has a length.
        /// </summary>
        public void PauseControls()
        {
            PauseButton.Visibility = Visibility.Collapsed;
            PlayButton.Visibility = Visibility.Visible;
            myMediaElement.Pause();
        }
    }
}

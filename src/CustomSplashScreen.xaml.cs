/*
 * A splash window whose fade-out storyboard is read from its own resources under the key
 * SplashScreenFade. When that fade's Completed event reaches the handler, it closes SplashScreen.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Telvozo.MyFamilyTree
{
    public sealed partial class CustomSplashScreen : Window
    {
        public CustomSplashScreen() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fade-out storyboard of the window's resources
        /// </summary>
        public Storyboard SplashScreenFade
        {
            get { return (Storyboard)Resources["SplashScreenFade"]; }
        }

        /// <summary>
        /// Runs after the fade finishes, so the close waits for the animation to end.
        /// </summary>
        private void WindowFadeOut_Completed(object sender, EventArgs e)
        {
            SplashScreen.Close();
        }
    }
}

/*
 * Captures a still frame from a video on a thread-pool thread with a WPF MediaPlayer, and passes a
 * small frozen thumbnail to a callback together with the caller's state. CaptureScreenAsync wraps
 * one time and state in a dictionary and queues CaptureScreen. CaptureScreen serialises work per
 * source with a named mutex, seeks to each time, waits, and renders the video into a bitmap before
 * scaling it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvozo.MyFamilyTree
{
    public static class VideoThumbnailHelper
    {
        #region private members

        internal delegate void CaptureWorkerDelegate(BitmapFrame frame, object state);

        /// <summary>
        /// Returns at once; the callback runs later on a pool thread, not on the caller's thread.
        /// </summary>
        internal static void CaptureScreenAsync(Uri source, TimeSpan timeSpan, object state, double scale,
                                                CaptureWorkerDelegate finalWorkerPrimary)
        {
            void WaitCallbackMethod(object callbackState)
            {
                var sourcePrimary = source;
                var captureListSecondary = new Dictionary<TimeSpan, object> { { timeSpan, state } };
                CaptureScreen(sourcePrimary, captureListSecondary, scale, finalWorkerPrimary);
            }

            ThreadPool.QueueUserWorkItem(WaitCallbackMethod);
        }

        static void CaptureScreen(Uri source, Dictionary<TimeSpan, object> captureList, double scale, CaptureWorkerDelegate finalWorkerPrimary)
        {
            // The mutex name is the string form of the Uri's hash code, so captures of equal Uris
            // wait for each other; because named mutexes are system-wide, this also holds across
            // processes.
            var waitHandle = new Mutex(false, source.GetHashCode().ToString());
            waitHandle.WaitOne();

            var player = new MediaPlayer
                             {
                                 Volume = 0,
                                 ScrubbingEnabled = true
                             };

            // open the media
            player.Open(source);

            //we have to wait to be fully loaded, opened event raised doesn't mean too much
            player.Pause();

            foreach (var capture in captureList)
            {
                // set the playback position on the desired time
                var time = capture.Key;
                var state = capture.Value;
                player.Position = time;

                //we have to wait for the response of the player
                Thread.Sleep(1500);

                //Scaling
                if (scale < 0)
                    scale = ((double) Math.Min(100, player.NaturalVideoWidth))/player.NaturalVideoWidth;

                // A negative scale caps the width at 100 pixels: a 640x480 video gives 100/640 =
                // 0.15625, so 100x75, while a video 80 wide keeps scale 1. A natural width of zero
                // yields NaN here, which fails the size check below.
                var width = player.NaturalVideoWidth*scale;
                var height = player.NaturalVideoHeight*scale;

                if (width > 0 && height > 0 && player.HasVideo)
                {
                    var captureBitmap = new RenderTargetBitmap((int) width, (int) height, 96, 96,
                                                               PixelFormats.Pbgra32);
                    var drawingVisual = new DrawingVisual();

                    // draw
                    using (var drawingContext = drawingVisual.RenderOpen())
                        drawingContext.DrawVideo(player, new Rect(0, 0, width, height));

                    captureBitmap.Render(drawingVisual);

                    // Freezing lets the frame be used from threads other than this pool thread.
                    var result = BitmapFrame.Create(captureBitmap).GetCurrentValueAsFrozen();

                    if(finalWorkerPrimary != null)
                    {
                        //Scale Down
                        scale = Math.Min(35 / width, 25 / height);
                        // Fits the frame inside 35x25: a 100x75 frame gives min(0.35, 0.333), so
                        // about 33x25. This overwrites scale, so later entries in captureList
                        // start from this value.
                        BitmapSource source1 = new TransformedBitmap(result as BitmapSource,
                                                                     new ScaleTransform(scale, scale));

                        var temp2 = BitmapFrame.Create(source1).GetCurrentValueAsFrozen();

                        finalWorkerPrimary.Invoke(temp2 as BitmapFrame, state);
                    }
                }
            }
            player.Close();

            waitHandle.ReleaseMutex();
        }

        #endregion
    }
}

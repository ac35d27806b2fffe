using System;
using System.Windows;
using System.Threading;

namespace Telvozo.MyFamilyTree
{
    /// -------------------------------------------------------------------
    /// <summary>
    ///   This class helps us to defer more than once an action on a given
    ///   time. This class is useful to improve the typing performance or
    ///   for similar call many times and defer the action when it has
    ///   stopped (e.g. to call demanding layout logic).
    /// </summary>
    /// -------------------------------------------------------------------
    public class DeferredAction : IDisposable
    {
        System.Threading.Timer timer;

        /// -------------------------------------------------------------------
        /// <summary>
        ///    Creates a DeferredAction from the calling thread.
        /// </summary>
        /// <param name="action">Action to be deferred.</param>
        /// -------------------------------------------------------------------
        DeferredAction(Action action)
        {
            // Without a running WPF application no timer is created, and Defer would then fail on
            // the null timer.
            if (Application.Current != null)
            {
                timer = new System.Threading.Timer(delegate(object param0)
                {
                    // The timer fires on a thread-pool thread; Invoke runs the action on the UI
                    // thread and blocks that pool thread until it finishes.
                    Application.Current.Dispatcher.Invoke(action);
                });
            }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        ///    Defers or reschedules the action adding the delay.
        /// </summary>
        /// <param name="delay">Timeout of the delay.</param>
        /// -------------------------------------------------------------------
        public void Defer(TimeSpan delay)
        {
            // Each call restarts the single countdown, so repeated calls within the delay run the
            // action once, after the last call. A period of -1 ms disables repetition.
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        /// -------------------------------------------------------------------
        /// <summary>
        ///    Creates a deferred action from the calling thread.
        /// </summary>
        /// <param name="action">Action to be deferred.</param>
        /// -------------------------------------------------------------------
        public static DeferredAction Create(Action action)
        {
            // Checked here because the private constructor only captures the action and would fail
            // later on the timer thread.
            if (action == null)
                throw new ArgumentNullException("action");
            return new DeferredAction(action);
        }

        /// -------------------------------------------------------------------
        /// <summary>
        ///    Disposes the resources of this instance.
        /// </summary>
        /// -------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// -------------------------------------------------------------------
        /// <summary>
        ///    Disposes the resources of this instance.
        /// </summary>
        /// <param name="disposing">True indicates than the resources have to be disposed.</param>
        /// -------------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
                // Cleared after disposal so a second Dispose call does nothing.
                timer = null;
            }
        }
    }
}

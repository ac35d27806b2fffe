using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Provides static method to help remove garbage collector from memory.
    /// </summary>
    internal static class GarbageCollectorHelper
    {
        /// <summary>
        /// This variable determines when garbage collector can run and garbage collector task
        /// can start again after finishing application actions that load memory.
        /// </summary>
        private static bool _canExecute = true;

        /// <summary>
        /// This method force garbage collector to remove from memory all resources not in use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CollectGarbage()
        {
            // The flag is only read here and set inside the queued callback, so calls made before
            // an earlier queued collection runs can still queue another one.
            if (_canExecute == true)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Threading.ThreadStart(() =>
                {
                    _canExecute = false;

                    // Collect, wait for finalizers, then collect again: objects freed by
                    // finalizers in between are only reclaimed by the second pass.
                    GC.Collect(2, GCCollectionMode.Forced);

                    GC.WaitForPendingFinalizers();

                    GC.Collect(2, GCCollectionMode.Forced);

                    // Reset after both passes so the next request above the limit can queue a new
                    // collection.
                    _canExecute = true;
                }));
            }
        }

        /// <summary>
        /// This method returns memory size in megabytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMemoryData(bool cleanup)
        {
            try
            {
                string processName = Process.GetCurrentProcess().ProcessName;

                PerformanceCounter counter = new PerformanceCounter("Process", "Working Set", processName);
                counter.EndInit();

                // Working Set is in bytes; 1048576 bytes is one megabyte, so 420,000,000 bytes
                // gives 400.
                long memory = counter.RawValue / 1048576;
                string text = memory.ToString("F0", System.Globalization.CultureInfo.CurrentCulture);

                counter.Dispose();

                // Collection is only requested above 384 MB, and only when the caller asks for
                // cleanup; the text is returned either way.
                if (memory > 384)
                {
                    if (cleanup == true)
                    {
                        CollectGarbage();
                    }
                }
                return text;
            }
            catch
            {
                // Any failure to read the counter yields an empty string instead of an exception.
                return string.Empty;
            }
        }
    }
}

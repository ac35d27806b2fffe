using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Provides static method to help initialize touch functionality.
    /// </summary>
    public class TouchHelper
    {
        /// <summary>
        /// Gets the reference to touch screen of this device or null if no touch screen is available.
        /// </summary>
        private static TouchHelper _instance;
        public static TouchHelper Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created lazily on first access and then reused; the check and the assignment are
                // not locked.
                return _instance ?? (_instance = new TouchHelper());
            }
        }

        /// <summary>
        /// Gets the status of the digitizer.
        /// </summary>
        internal static DigitizerStatus Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The digitizer capability value is returned as flags and cast straight to the
                // status type.
                return (DigitizerStatus)NativeMethods.GetDigitizerCapabilities(DigitizerIndex.SmDigitizer);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the digitizer supports multitouch.
        /// </summary>
        public bool IsMultiTouchReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True if either the multi-input flag or the stack-ready flag is set, so having
                // one of the two is enough.
                return (Status & (DigitizerStatus.MultiInput | DigitizerStatus.StackReady)) != 0;
            }
        }

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TouchHelper()
        {
        }
    }
}

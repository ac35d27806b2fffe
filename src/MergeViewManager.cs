using System;

namespace Telvozo.MyFamilyTree {
    /// <summary>
    /// Singleton class for managing the merge window
    /// </summary>
    internal class MergeViewManager : NotifyPropertyChangedBase {
        //private member variables
        private static MergeViewManager _instance;
        /// <summary>
        /// Unset, this holds MergeCompleteSummary, the first enum member, so reordering changes the
        /// starting screen.
        /// </summary>
        private MergeView _currentView;

        /// <summary>
        /// Enum defining which user control screen to show
        /// </summary>
        public enum MergeView {
            MergeCompleteSummary,
            UpdateDuplicates,
            MergeWelcome,
            MergeError
        }

        /// <summary>
        /// Gets the singleton instance of this class
        /// </summary>
        public static MergeViewManager Instance {
            // Created on first access, and every later call returns that same instance.
            get { return _instance ?? (_instance = new MergeViewManager()); }
        }

        /// <summary>
        /// The current user control to show
        /// </summary>
        public MergeView CurrentView {
            get { return _currentView; }
            set {
                // Setting the current value again raises no notification.
                if (value != _currentView) {
                    _currentView = value;
                    OnPropertyChanged("CurrentView");
                }
            }
        }
    }
}

using System;

namespace Telvozo.MyFamilyTree {
    /// <summary>
    /// Singleton class for managing the password
    /// </summary>
    internal class PasswordViewManager : NotifyPropertyChangedBase {
        //private member variables
        private static PasswordViewManager _instance;
        /// <summary>
        /// Unset, this holds CreatePassword, the first enum member, so moving members changes the
        /// starting screen.
        /// </summary>
        private PasswordView _currentView;

        /// <summary>
        /// Enum defining which user control screen to show
        /// </summary>
        public enum PasswordView {
            CreatePassword,
            InputPassword,
            ChangePassword
        }

        /// <summary>
        /// Gets the singleton instance of this class
        /// </summary>
        public static PasswordViewManager Instance {
            // Created on first access, and the same instance is returned afterwards.
            get { return _instance ?? (_instance = new PasswordViewManager()); }
        }

        /// <summary>
        /// The current user control to show
        /// </summary>
        public PasswordView CurrentView {
            get { return _currentView; }
            set {
                // Assigning the screen already shown raises no change notification.
                if (value != _currentView) {
                    _currentView = value;
                    OnPropertyChanged("CurrentView");
                }
            }
        }
    }
}

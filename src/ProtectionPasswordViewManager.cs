/*
 * Tracks whether the password dialog is adding or removing file protection, in one shared instance
 * created on first access. ProtectionPasswordDialog reads CurrentView to pick which box gets
 * focus. Setting a new value raises a CurrentView notification, while setting an equal value does
 * not.
 */
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    internal class ProtectionPasswordViewManager : NotifyPropertyChangedBase
    {
        #region Properties

        private static ProtectionPasswordViewManager _instance;
        public static ProtectionPasswordViewManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance ?? (_instance = new ProtectionPasswordViewManager());
            }
        }

        public enum ProtectionPasswordView
        {
            AddProtection,
            RemoveProtection
        }
        /// <summary>
        /// Starts as AddProtection, the enum's first member, until a setter changes it.
        /// </summary>
        private ProtectionPasswordView _currentView;

        public ProtectionPasswordView CurrentView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _currentView;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value != _currentView)
                {
                    _currentView = value;
                    OnPropertyChanged(nameof(CurrentView));
                }
            }
        }

        #endregion
    }
}

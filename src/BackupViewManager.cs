/*
 * Holds which of two backup screens is showing, in one shared instance created on first access
 * through Instance. Setting CurrentView to a different value raises a CurrentView change
 * notification for bound views, while setting the same value again raises nothing.
 */
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    internal class BackupViewManager : NotifyPropertyChangedBase
    {
        #region Properties

        private static BackupViewManager _instance;
        public static BackupViewManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance ?? (_instance = new BackupViewManager());
            }
        }

        public enum BackupView
        {
            BackupLocation,
            BackupOptions
        }
        /// <summary>
        /// Starts as BackupLocation, the first enum member, until the setter runs.
        /// </summary>
        private BackupView _currentView;

        public BackupView CurrentView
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

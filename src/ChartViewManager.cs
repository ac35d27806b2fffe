/*
 * Keeps one lazily created shared instance that tracks which chart view is shown, and raises a
 * change notification only when that view actually changes.
 */
namespace Telvozo.MyFamilyTree
{
    internal class ChartViewManager : NotifyPropertyChangedBase
    {
        private static ChartViewManager _instance;
        private ChartView _currentView;

        public static ChartViewManager Instance => _instance ?? (_instance = new ChartViewManager());

        public ChartView CurrentView
        {
            get { return _currentView; }
            set
            {
                // Setting the same view again returns early, so listeners get no extra
                // notification.
                if (value == _currentView)
                    return;

                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public enum ChartView
        {
            FamilyChart = 0,
            AncestorsChart = 1,
        }
    }
}

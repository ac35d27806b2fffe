/*
 * Supplies property-change notification and a shared story view mode; the single StoryViewManager
 * instance raises CurrentView notifications through the base class only when the mode actually
 * changes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Listeners receive this object as sender; with no subscribers, nothing is raised.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal class StoryViewManager : NotifyPropertyChangedBase
    {
        public enum StoryView { Editor, Reader }

        private static StoryViewManager _instance = null;
        public static StoryViewManager Instance
        {
            // Created on first access, then reused.
            get { return _instance = _instance ?? new StoryViewManager(); }
        }

        private StoryView _currentView;
        public StoryView CurrentView
        {
            get { return _currentView; }
            set
            {
                // Assigning the current value again raises no notification.
                if (value != _currentView)
                {
                    _currentView = value;
                    OnPropertyChanged("CurrentView");
                }
            }
        }
    }
}

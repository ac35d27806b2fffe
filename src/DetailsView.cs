/*
 * Keeps one shared record of which details-panel mode is showing, and notifies listeners through
 * the base class whenever that mode changes to a different value.
 */
#region

using static ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh;

#endregion

namespace Telvozo.MyFamilyTree {
    internal class DetailsViewManager: NotifyPropertyChangedBase {
        public enum DetailsView {
            Normal,
            Edit,
            EditRelationshipEvents,
            EditLDSRelationshipEvents,
            EditRelationships,
            EditGenetics,
            Add,
            AddExisting,
            AddIntermediate,
            Names
        }
        private static DetailsViewManager _instance;

        public static DetailsViewManager Instance {
            // Created on first access and reused by every later call to Instance.
            get { return _instance ?? (_instance = new DetailsViewManager()); }
        }

        private DetailsView _currentView;

        public DetailsView CurrentView {
            get { return _currentView; }
            set {
                // Assigning the current mode again raises no notification.
                if (value != _currentView) {
                    _currentView = value;
                    OnPropertyChanged(eyj01t0av(74908));
                }
            }
        }
    }
}

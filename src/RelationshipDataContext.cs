/*
 * A bindable data context for one relationship, holding the related person, a note, marriage and
 * divorce facts, and three fact collections. The four scalar properties notify listeners through
 * the base class on every assignment. The collections start empty and do not notify when replaced.
 */
namespace Telvozo.MyFamilyTree
{
    public class RelationshipDataContext : NotifyPropertyChangedBase
    {
        private Person _person;
        private string _note;
        private IndividualFact _marriage;
        private IndividualFact _divorce;

        public Person Person
        {
            get { return _person; }
            // Notification fires even when the same value is assigned again, because there is no
            // equality check.
            set {
                _person = value;
                OnPropertyChanged(nameof(Person));
            }
        }
        public string Note
        {
            get { return _note; }
            set {
                _note = value;
                OnPropertyChanged(nameof(Note));
            }
        }
        public IndividualFact Marriage
        {
            get { return _marriage; }
            set {
                _marriage = value;
                OnPropertyChanged(nameof(Marriage));
            }
        }
        public IndividualFact Divorce
        {
            get { return _divorce; }
            set {
                _divorce = value;
                OnPropertyChanged(nameof(Divorce));
            }
        }

        /// <summary>
        /// Each collection starts empty, so it is not null unless a caller sets null. Assigning a
        /// new collection raises no property-change notification, unlike the properties above.
        /// </summary>
        public FactCollection SpouseDisplayFacts { get; set; } = new FactCollection();

        public FactCollection SpouseFacts { get; set; } = new FactCollection();

        public FactCollection SpouseLDSFacts { get; set; } = new FactCollection();
    }
}

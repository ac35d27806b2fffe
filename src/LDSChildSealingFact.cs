using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class LDSChildSealingFact : LDSFact
    {
        /// <summary>
        /// ImportLDSFact creates this type for this tag.
        /// </summary>
        public const string ChildSealingTag = "SLGC";

        public LDSChildSealingFact()
        {
        }

        /// <summary>
        /// Sets Tag; the parameterless constructor leaves it for the caller to set.
        /// </summary>
        public LDSChildSealingFact(string tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Defaults to UNKNOWN; the change notification fires only on a real change.
        /// </summary>
        private LDSChildSealingDateStatus _childSealingDateStatus = LDSChildSealingDateStatus.UNKNOWN;

        public LDSChildSealingDateStatus ChildSealingDateStatus
        {
            get { return _childSealingDateStatus; }
            set
            {
                if (_childSealingDateStatus != value)
                {
                    _childSealingDateStatus = value;
                    // The name must match the property for change notification to reach bindings.
                    OnPropertyChanged("ChildSealingDateStatus");
                }
            }
        }
    }
}

using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class LDSSpouseSealingFact : LDSFact
    {
        /// <summary>
        /// ImportLDSFact creates this type for this tag.
        /// </summary>
        public const string SpouseSealingTag = "SLGS";

        public LDSSpouseSealingFact()
        {
        }

        /// <summary>
        /// Sets Tag; the parameterless constructor leaves it for the caller to set.
        /// </summary>
        public LDSSpouseSealingFact(string tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Defaults to UNKNOWN; the change notification fires only on a real change.
        /// </summary>
        private LDSSpouseSealingDateStatus _spouseSealingDateStatus = LDSSpouseSealingDateStatus.UNKNOWN;

        public LDSSpouseSealingDateStatus SpouseSealingDateStatus
        {
            get { return _spouseSealingDateStatus; }
            set
            {
                if (_spouseSealingDateStatus != value)
                {
                    _spouseSealingDateStatus = value;
                    // The name must match the property for change notification to reach bindings.
                    OnPropertyChanged("SpouseSealingDateStatus");
                }
            }
        }
    }
}

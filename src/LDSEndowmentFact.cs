using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class LDSEndowmentFact : LDSFact
    {
        public const string EndowmentTag = "ENDL";
        /// <summary>
        /// WAC also gives an endowment fact; Tag tells the two apart.
        /// </summary>
        public const string InitiatoryTag = "WAC";

        public LDSEndowmentFact()
        {
        }

        /// <summary>
        /// Sets Tag; the parameterless constructor leaves it for the caller to set.
        /// </summary>
        public LDSEndowmentFact(string tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Defaults to UNKNOWN; the change notification fires only on a real change.
        /// </summary>
        private LDSEndowmentDateStatus _endowmentDateStatus = LDSEndowmentDateStatus.UNKNOWN;

        public LDSEndowmentDateStatus EndowmentDateStatus
        {
            get { return _endowmentDateStatus; }
            set
            {
                if (_endowmentDateStatus != value)
                {
                    _endowmentDateStatus = value;
                    // The name must match the property for change notification to reach bindings.
                    OnPropertyChanged("EndowmentDateStatus");
                }
            }
        }
    }
}

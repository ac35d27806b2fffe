/*
 * LDS fact for baptism or confirmation tags, adding a baptism date status that starts unknown and
 * raises a property-change notice only when the value actually changes.
 */
using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class LDSBaptismFact : LDSFact
    {
        public const string BaptismTag = "BAPL";
        public const string ConfirmationTag = "CONL";

        public LDSBaptismFact()
        {
        }

        /// <summary>
        /// Lets the caller pick the tag up front, for example BaptismTag or ConfirmationTag.
        /// </summary>
        public LDSBaptismFact(string tag)
        {
            Tag = tag;
        }

        private LDSBaptismDateStatus _baptismDateStatus = LDSBaptismDateStatus.UNKNOWN;

        public LDSBaptismDateStatus BaptismDateStatus
        {
            get { return _baptismDateStatus; }
            set
            {
                if (_baptismDateStatus != value)
                {
                    _baptismDateStatus = value;
                    OnPropertyChanged("BaptismDateStatus");
                }
            }
        }
    }
}

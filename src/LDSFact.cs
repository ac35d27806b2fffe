/*
 * Abstract base for LDS facts: it holds a temple code that starts unknown and notifies only on a
 * real change, pins its fact type to LDS, and sorts the fact by tag into baptism, endowment, child
 * sealing or spouse sealing, flags computed from Tag and skipped by XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public abstract class LDSFact : Fact
    {
        private LDSTempleCode _templeCode = LDSTempleCode.UNKNOWN;

        public LDSTempleCode TempleCode
        {
            get { return _templeCode; }
            set
            {
                if (_templeCode != value)
                {
                    _templeCode = value;
                    OnPropertyChanged("TempleCode");
                }
            }
        }
        /// <summary>
        /// Sets the custom fact's type code to LDSFact.
        /// </summary>
        public new FactType FactType
        {
            get
            {
                return FactType.LDS;
            }
            // Writes are ignored so reads through LDSFact always give LDS; the property hides the
            // base one, so code holding a plain Fact reaches the base member instead.
            set
            {
            }
        }

        [XmlIgnore()]
        public bool IsBaptismFact
        {
            get
            {
                return (Tag == FactData.TagBaptism || Tag == FactData.TagConfirmation);
            }
        }

        [XmlIgnore()]
        public bool IsEndowmentFact
        {
            get
            {
                return (Tag == FactData.TagInitiatory
                      || Tag == FactData.TagEndowment);
            }
        }
        [XmlIgnore()]
        public bool IsChildSealingFact
        {
            get
            {
                return (Tag == FactData.TagChildSealingToParents);
            }
        }
        [XmlIgnore()]
        public bool IsSpouseSealingFact
        {
            get
            {
                return (Tag == FactData.TagSpouseSealingToSpouse);
            }
        }
    }
}

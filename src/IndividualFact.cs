using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable()]
    public sealed class IndividualFact: Fact
    {

     
        /// <summary>
        /// A static member hiding the base property, so it reports true only when accessed through
        /// the IndividualFact type.
        /// </summary>
        public new static bool IsDetailsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The fact's date as shown, for the birth date column of the family data grid
        /// </summary>
        [XmlIgnore]
        public string BirthDateString => FactDate.TextSummary;
    }
}

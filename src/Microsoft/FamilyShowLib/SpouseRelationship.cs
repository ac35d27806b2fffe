namespace Microsoft.FamilyShowLib
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines the relationship modifier between two individuals.
    /// </summary>
    [Serializable]
    public class SpouseRelationship : Relationship
    {
        private SpouseModifier _modifier;
        /// <summary>
        /// Both dates are nullable; null means the date is not recorded. Nothing here ties the
        /// divorce date to the marriage date, so either can be set without the other.
        /// </summary>
        private DateTime? _marriageDate;
        private DateTime? _divorceDate;

        /// <summary>
        /// Gets or sets the type of relationship.
        /// </summary>
        public SpouseModifier SpouseModifier
        {
            get { return _modifier; }
            set { _modifier = value; }
        }

        public DateTime? MarriageDate
        {
            get { return _marriageDate; }
            set { _marriageDate = value; }
        }

        public DateTime? DivorceDate
        {
            get { return _divorceDate; }
            set { _divorceDate = value; }
        }
    }
}

/*
 * Builds one timeline entry from a person's fact or address, copying the date range, description,
 * place, coordinates and display name. Entries are ordered by StartDate alone through CompareTo,
 * so undated entries, which hold DateTime.MinValue, sort first.
 */
using System;


namespace Telvozo.MyFamilyTree {
    public struct TimelineCount : IComparable {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Description { get; set; }
        public string Coordinates { get; set; }
        public string Place { get; set; }
        public string Name { get; set; }
        public Person Person { get; set; }

        /// <summary>
        /// An entry for a fact of a person; a fact with no start date gets DateTime.MinValue.
        /// </summary>
        public TimelineCount(Fact fact, Person person) : this() {
            StartDate = fact.FactDate.StartDate ?? DateTime.MinValue;
            // A fact with only a start date becomes a single point in time, and one with neither
            // date gets MinValue for both.
            EndDate = fact.FactDate.EndDate ?? StartDate;
            Description = fact.LocalizedTag;
            Place = fact.Place;
            // Coordinates stay null when the fact has no place details.
            Coordinates = fact.PlaceDetails != null ? fact.PlaceDetails.Coordinates : null;
            Name = person.PrimaryName.FirstLast;
            Person = person;
        }

        /// <summary>
        /// An undated entry for an address of a person.
        /// </summary>
        public TimelineCount(Address address, Person person) : this() {
            // Address entries never set Coordinates, so it keeps its default of null.
            StartDate = DateTime.MinValue;
            EndDate = DateTime.MinValue;
            Description = address.ShortSummary;
            Place = address.ShortSummary;
            Name = person.PrimaryName.FirstLast;
            Person = person;
        }


        public int CompareTo(object obj) {
            try {
                TimelineCount targetTimelineCount = (TimelineCount)obj;

                DateTime objectDateTimeOffset = StartDate;

                return objectDateTimeOffset.CompareTo(targetTimelineCount.StartDate);
            }
            catch (Exception) {
                // A null or non-TimelineCount argument makes the cast fail, and that failure is
                // rethrown as an ArgumentException with a localized message.
                throw new ArgumentException(Localization.Global.TimelineCompareToException);
            }
        }
    }
}

using System;
using Telvozo.Localization;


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
        /// Entries are ordered by StartDate only; EndDate and the other fields do not break ties.
        /// </summary>
        public int CompareTo(object obj) {
            try {
                TimelineCount targetTimelineCount = (TimelineCount)obj;

                DateTime objectDateTimeOffset = StartDate;

                return objectDateTimeOffset.CompareTo(targetTimelineCount.StartDate);
            }
            catch (Exception) {
                // A null or a non-TimelineCount argument fails the cast and is reported as an
                // ArgumentException.
                throw new ArgumentException(Localization.Global.TimelineCompareToException);
            }
        }
    }
}

using System;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// An implementation of DateDifference.
    /// </summary>
    public class DateDifference
    {
        /// <summary>
        /// Stored as given; none of these members computes a value here.
        /// </summary>
        private readonly int[] _monthDay;

        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;
        private readonly int _year;
        private readonly int _month;
        private readonly int _day;

        public int Years
        {
            get { return _year; }
        }

        public int Months
        {
            get { return _month; }
        }

        public int Days
        {
            get { return _day; }
        }
    }
}

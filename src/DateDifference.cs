using System;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// An implementation of DateDifference.
    /// </summary>
    public class DateDifference
    {
        /// <summary>
        /// Days of each month; -1 marks February.
        /// </summary>
        private readonly int[] _monthDay;

        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;
        private readonly int _year;
        private readonly int _month;
        private readonly int _day;

        /// <summary>
        /// Splits the span between two dates into whole years, months and days. A day count that
        /// crosses a month end borrows the length of the earlier date's month. The dates may come
        /// in either order.
        /// </summary>
        public DateDifference(DateTime fromDate, DateTime toDate)
        {
            _monthDay = new[] { 31, -1, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            if (fromDate > toDate)
            {
                _fromDate = toDate;
                _toDate = fromDate;
            }
            else
            {
                _fromDate = fromDate;
                _toDate = toDate;
            }

            int increment = 0;
            if (_fromDate.Day > _toDate.Day)
                increment = _monthDay[_fromDate.Month - 1];
            // February's length depends on the year.
            if (increment == -1)
                increment = DateTime.IsLeapYear(_fromDate.Year) ? 29 : 28;
            if (increment != 0)
            {
                _day = (_toDate.Day + increment) - _fromDate.Day;
                increment = 1;
            }
            else
            {
                _day = _toDate.Day - _fromDate.Day;
            }

            if ((_fromDate.Month + increment) > _toDate.Month)
            {
                _month = (_toDate.Month + 12) - (_fromDate.Month + increment);
                increment = 1;
            }
            else
            {
                _month = _toDate.Month - (_fromDate.Month + increment);
                increment = 0;
            }

            _year = _toDate.Year - (_fromDate.Year + increment);
        }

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

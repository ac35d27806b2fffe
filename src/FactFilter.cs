/*
 * Decides whether a fact passes the current text filter. Parse stores the text through the base
 * class and tries to read it as a date. FilterCallback then checks each enabled column in turn and
 * accepts the fact on the first match. When the current person is living, facts not marked as
 * living facts are rejected before any column is checked. Dates match either by their full
 * short-date text or, as a last check, by month and day alone.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    public class FactFilter : Filter
    {
        /// <summary>
        /// Holds the date read from the filter text by ParseDate. It is null when the text is not a
        /// date, which makes MatchesMonth and MatchesDay return false.
        /// </summary>
        DateTime? _filterDate;

        public override bool FilterCallback(object item)
        {
            var f = (Fact)item;
            // A null item gives false, so the caller hides it.
            if (f == null)
            {
                return false;
            }
            if (Data.Instance.People.Current.IsLiving)
            {
                if (!f.IsLivingFact)
                {
                    return false;
                }
            }
            if (Properties.Settings.Default.Column_EventTag)
            {
                if (Matches(f.LocalizedTag))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventDetails)
            {
                if (Matches(f.Details))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventDate)
            {
                if (MatchesDate(f.FactDate.StartDate))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventPlace)
            {
                if (Matches(f.PlaceDetails.Description))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventResponsibleAgency)
            {
                if (Matches(f.ResponsibleAgency))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventCause)
            {
                if (Matches(f.Cause))
                {
                    return true;
                }
            }
            if (Properties.Settings.Default.Column_EventNote)
            {
                if (Matches(f.Note))
                {
                    return true;
                }
            }
            // This runs only after every other column has failed, and it ignores the year. For
            // example, with filter text that parses to 14 March 1950, a fact starting on 14 March
            // 1890 fails MatchesDate but passes here.
            if (Properties.Settings.Default.Column_EventDate)
            {
                if (MatchesMonth(f.FactDate.StartDate))
                {
                    if (MatchesDay(f.FactDate.StartDate))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool MatchesDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return false;
            }
            if (FilterText == null)
            {
                return false;
            }

            System.DateTime v = date.Value;
            // The date is formatted as the current culture's short date and compared with the
            // whole filter text, ignoring case. The filter must therefore be written in exactly
            // that format.
            string d = v.ToShortDateString();
            int result = string.Compare(d, FilterText, true, System.Globalization.CultureInfo.CurrentCulture);
            return result == 0;
        }

        public bool MatchesYear(DateTime? date)
        {
            if (!date.HasValue)
            {
                return false;
            }
            if (FilterText == null)
            {
                return false;
            }

            // The year is written as decimal text, so "1950" matches any date in 1950.
            string d = date.Value.Year.ToString(System.Globalization.CultureInfo.CurrentCulture);
            var filterd = this.FilterText;
            int result = string.Compare(d, filterd, true, System.Globalization.CultureInfo.CurrentCulture);
            return result == 0;
        }

        public bool MatchesMonth(DateTime? date)
        {
            if (date.HasValue && this._filterDate.HasValue)
            {
                var d = date.Value;
                var month = d.Month;
                bool result = month == this._filterDate.Value.Month;
                return result;
            }

            return false;
        }

        public bool MatchesDay(DateTime? date)
        {
            if (date.HasValue && this._filterDate.HasValue)
            {
                var d = date.Value;
                var day = d.Day;
                bool result = day == this._filterDate.Value.Day;
                return result;
            }

            return false;
        }

        public override void Parse(string text)
        {
            base.Parse(text);

            // Clearing first stops a date from earlier filter text from surviving when the new
            // text does not parse.
            this._filterDate = null;

            ParseDate();
        }

        private void ParseDate()
        {
            // Parsing uses the current culture. On failure the field keeps the null set in Parse.
            if (DateTime.TryParse(FilterText, out var d))
            {
                this._filterDate = d;
            }
        }
    }
}

/*
 * Models a genealogical date: either a single date qualified by a descriptor, or a range with
 * start and end descriptors, each end having its own BC flag, plus optional free text. Each setter
 * raises a change notification only when the value actually changes. Setters that feed the display
 * string also notify TextSummary, because that summary is computed on demand from them. Read-only
 * properties derive the decade, month, completeness, earliest and latest dates, and the display
 * text, treating a missing date or DateTime.MinValue as absent. Equality compares only the
 * rendered summary.
 */
#region using

using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Telvozo.MyFamilyTreeLocalization.Properties;

#endregion

namespace Telvozo.MyFamilyTree
{
	[Serializable]
	public sealed class CustomDate : NotifyPropertyChangedBase, IEquatable<CustomDate>
	{
		#region private members

		CalendarDescriptor _calendar;
		SingleDateDescriptor _descriptor;
		StartDateDescriptor _startDateDescriptor;
		EndDateDescriptor _endDateDescriptor;
		bool _isStartBC;
		bool _isEndBC;
		DateTime? _startDate;
		DateTime? _endDate;
		bool _isDateRange;
		string _text;

		#endregion

		#region public properties

		/// <summary>
		/// The setter notifies only this property and not TextSummary, because the summary never
		/// reads the calendar.
		/// </summary>
		public CalendarDescriptor CalendarDescriptor
		{
			get { return _calendar; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_calendar != value)
				{
					_calendar = value;
					OnPropertyChanged(Conversion.PropertiesChanged.CalendarDescriptor);
				}
			}
		}

		public SingleDateDescriptor Descriptor
		{
			get { return _descriptor; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_descriptor != value)
				{
					_descriptor = value;
					OnPropertyChanged(Conversion.PropertiesChanged.Descriptor);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public StartDateDescriptor StartDateDescriptor
		{
			get { return _startDateDescriptor; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_startDateDescriptor != value)
				{
					_startDateDescriptor = value;
					// Keeps the pair consistent: Between goes with And, and anything else goes
					// with To. The field is assigned before this cross assignment, so when the
					// EndDateDescriptor setter maps back, it finds the start value already equal
					// and stops. For example, setting Between sets And, whose setter tries Between
					// again and does nothing.
					EndDateDescriptor = value == StartDateDescriptor.Between ? EndDateDescriptor.And : EndDateDescriptor.To;
					OnPropertyChanged(Conversion.PropertiesChanged.StartDateDescriptor);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public EndDateDescriptor EndDateDescriptor
		{
			get { return _endDateDescriptor; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_endDateDescriptor != value)
				{
					_endDateDescriptor = value;
					// Mirror of the start setter: And maps back to Between and anything else to
					// From. The early field assignment ends the round trip.
					StartDateDescriptor = value == EndDateDescriptor.And ? StartDateDescriptor.Between : StartDateDescriptor.From;
					OnPropertyChanged(Conversion.PropertiesChanged.EndDateDescriptor);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public bool IsStartBC
		{
			get { return _isStartBC; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_isStartBC == value) return;
				_isStartBC = value;
				OnPropertyChanged(Conversion.PropertiesChanged.IsStartBC);
				OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
			}
		}

		public bool IsEndBC
		{
			get { return _isEndBC; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_isEndBC != value)
				{
					_isEndBC = value;
					OnPropertyChanged(Conversion.PropertiesChanged.IsEndBC);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public bool IsDateRange
		{
			get { return _isDateRange; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_isDateRange != value)
				{
					_isDateRange = value;
					OnPropertyChanged(Conversion.PropertiesChanged.IsDateRange);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public DateTime? StartDate
		{
			get { return _startDate; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_startDate != value)
				{
					_startDate = value;
					OnPropertyChanged(Conversion.PropertiesChanged.StartDate);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public DateTime? EndDate
		{
			get { return _endDate; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_endDate != value)
				{
					_endDate = value;
					OnPropertyChanged(Conversion.PropertiesChanged.EndDate);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		public string Text
		{
			get { return _text; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (_text != value)
				{
					_text = value;
					OnPropertyChanged(Conversion.PropertiesChanged.Text);
					OnPropertyChanged(Conversion.PropertiesChanged.TextSummary);
				}
			}
		}

		#region readonly properties

		[XmlIgnore]
		public int? Decade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (SpansMoreThanOneDecade) return null;
				// SpansMoreThanOneDecade being false means no part is indeterminate, so StartDate
				// has a value here. For example, year 1987 gives 198.7, truncated to 198, times 10
				// is 1980. A BC start gives -1980.
				return (int)(Math.Truncate(StartDate.Value.Year / 10.0) * 10) * (IsStartBC ? -1 : 1);
			}
		}

		[XmlIgnore]
		public string Month
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (SpansMoreThanOneMonth) return null;
				var startDate = StartDate;
				// Returns the month name in the current culture, such as "March", only when the
				// whole date lies within one month.
				return startDate.Value.ToString("MMMM", CultureInfo.CurrentCulture);
			}
		}

		[XmlIgnore]
		public bool SpansMoreThanOneMonth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				//If date is indeterminate, then cannot answer if it 
				//spans more than one month.
				if (IsIndeterminate) return true;
				if (IsDateRange)
				{
					// A range crossing the BC/AD boundary always counts as spanning months.
					if (IsStartBC != IsEndBC) return true;
					var s = StartDate.Value;
					var e = EndDate.Value;
					if (s.Month != e.Month) return true;
					// Equal month numbers can still be years apart, such as March 1900 to March
					// 1901, so the year and month differences are checked as well.
					var diff = new DateDifference(StartDate.Value, EndDate.Value);
					if (diff.Years > 0) return true;
					if (diff.Months > 0) return true;
				}
				return false;
			}
		}

		[XmlIgnore]
		public bool SpansMoreThanOneDecade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				//If date is indeterminate, then cannot answer if it 
				//spans more than one decade.
				if (IsIndeterminate) return true;
				if (IsDateRange)
				{
					// Decades are compared only when both ends share the same era. A mixed range
					// has already returned true.
					if (IsStartBC != IsEndBC) return true;
					int startDecade = DateTimeHelper.GetDecade(StartDate);
					int endDecade = DateTimeHelper.GetDecade(EndDate);
					if (endDecade != startDecade) return true;
				}
				return false;
			}

		}

		[XmlIgnore]
		public bool IsIndeterminate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A range is indeterminate when either end is absent. A single date is
				// indeterminate when it is open-ended (After or Before) or when it has no start.
				if (IsDateRange)
				{
					return !StartDateHasValue || !EndDateHasValue;
				}
				if (Descriptor == SingleDateDescriptor.After ||
					Descriptor == SingleDateDescriptor.Before)
					return true;
				return !StartDateHasValue;
			}
		}

		[XmlIgnore]
		public bool IsSingleDay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return !IsDateRange && Descriptor != SingleDateDescriptor.After && Descriptor != SingleDateDescriptor.Before; }
		}

		[XmlIgnore]
		public bool StartDateHasValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var startDate = StartDate;
				var min = DateTime.MinValue;
				// DateTime.MinValue counts as no date, so a default DateTime stored in the field
				// reads as empty.
				if (startDate.HasValue && startDate.GetValueOrDefault() > min) return true;
				return false;
			}
		}

		[XmlIgnore]
		public bool EndDateHasValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var endDate = EndDate;
				var min = DateTime.MinValue;
				if (endDate.HasValue && endDate.GetValueOrDefault() > min) return true;
				return false;
			}
		}

		[XmlIgnore]
		public bool DateIsComplete
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A single date needs only its start. A range needs both ends.
				if (!IsDateRange) return StartDateHasValue;
				return StartDateHasValue && EndDateHasValue;
			}
		}

		[XmlIgnore]
		public bool CanUseInStatistics
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return IsSingleDay && StartDateHasValue && !IsStartBC; }
		}

		[XmlIgnore]
		public bool HasBCComponent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsDateRange)
				{
					return IsStartBC || IsEndBC;
				}
				return IsStartBC;
			}
		}

		[XmlIgnore]
		public string TextSummary
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Non-blank free text overrides every computed form.
				if (!string.IsNullOrWhiteSpace(Text)) return Text;

				var startDate = StartDate;
				var endDate = EndDate;

				//DateBet -> If date is a range with only one date filled in, switch to DateGt
				if (IsDateRange && startDate.HasValue && !endDate.HasValue)
				{
					// With no descriptor the result is the bare short date. Otherwise it is "date
					// BC descriptor", using the descriptor's enum name, with the BC part empty for
					// AD dates.
					return Descriptor == SingleDateDescriptor.None
						? startDate.Value.ToShortDateString()
						: string.Format(CultureInfo.CurrentUICulture.DateTimeFormat, "{0} {1} {2}",
							startDate.HasValue ? startDate.Value.ToShortDateString() : Resources.QuestionMark,
							(IsStartBC && startDate.HasValue) ? ("" + Resources.BC) : string.Empty,
							(startDate.HasValue) ? Descriptor.ToString() : string.Empty);
				}
				//DateBet 
				if (IsDateRange)
				{
					// Resources.DateBetSummary receives four arguments: start date, start BC
					// marker, end date, end BC marker. A missing date is shown as a question mark.
					return string.Format(CultureInfo.CurrentUICulture.DateTimeFormat,
						Resources.DateBetSummary, startDate.HasValue ? startDate.Value.ToShortDateString() : Resources.QuestionMark, (IsStartBC && startDate.HasValue) ? ("" + Resources.BC) : string.Empty, endDate.HasValue ? endDate.Value.ToShortDateString() : Resources.QuestionMark, (IsEndBC && endDate.HasValue) ? ("" + Resources.BC) : string.Empty);
				}

				// Placeholder for a missing start date. It is a question mark when a descriptor
				// such as Before still needs a date to qualify, and empty when there is neither a
				// date nor a descriptor.
				string q;
				if (startDate.HasValue)
				{
					q = string.Empty;
				}
				else
				{
					if (Descriptor != SingleDateDescriptor.None)
					{
						q = Resources.QuestionMark;
					}
					else
					{
						q = string.Empty;
					}
				}

				var displayDate = StartDate;
				// The format string is built from the descriptor name by CustomDateHelper.
				// Argument {0} is the date or the placeholder, and {1} is the BC marker.
				return string.Format(CultureInfo.CurrentUICulture.DateTimeFormat,
						CustomDateHelper.ReplacePrefixFormatSpecifier(Descriptor.ToString(), ""), displayDate.HasValue ? displayDate.Value.ToShortDateString() : q, (IsStartBC && startDate.HasValue) ? ("" + Resources.BC) : string.Empty);

			}
		}

		[XmlIgnore]
		public DateTime? EarliestDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsDateRange)
				{
					// For a range with no start, the end is the earliest known point.
					if (StartDateHasValue) return StartDate;
					if (EndDateHasValue) return EndDate;
				}
				else
				{
					if (StartDateHasValue) return StartDate;
				}
				return null;
			}
		}

		[XmlIgnore]
		public DateTime? LatestDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsDateRange)
				{
					// For a range with no end, the start is the latest known point.
					if (EndDateHasValue) return EndDate;
					if (StartDateHasValue) return StartDate;
				}
				else
				{
					if (StartDateHasValue) return StartDate;
				}
				return null;
			}
		}


		/// <summary>
		/// GEDCOM conversion is delegated to GedcomDateHelper, which reads this instance.
		/// </summary>
		[XmlIgnore]
		public string GedcomDate => GedcomDateHelper.ConvertCustomDateToGedcomDate(this);

		[XmlIgnore]
		public string GedcomTime => GedcomDateHelper.ConvertCustomDateToGedcomTime(this);


		#endregion

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(CustomDate other)
		{
			if (ReferenceEquals(other, null)) return false;
			// Two dates with identical non-blank Text are equal even if their stored dates differ,
			// because TextSummary returns Text first.
			return TextSummary == other.TextSummary;
		}
	}
}

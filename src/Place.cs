using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A named place whose coordinates are kept as signed decimal-degree strings.
    /// </summary>
    [Serializable]
    public sealed class Place : NotifyPropertyChangedBase
    {
        private string _description;

        private string _longitude;

        private string _latitude;

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                bool flag = this._description != value;
                if (flag)
                {
                    this._description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public string Longitude
        {
            get
            {
                return this._longitude;
            }
            set
            {
                bool flag = this._longitude != value;
                if (flag)
                {
                    // A value with a degree sign is treated as degrees/minutes/seconds and
                    // converted; otherwise a trailing W becomes a minus sign and E a plus sign,
                    // e.g. "12.5W" gives "-12.5". Setting null throws here.
                    bool flag2 = value.Contains("°");
                    if (flag2)
                    {
                        this._longitude = ParseDecimalCoordinates(value);
                    }
                    else if (value.EndsWith("W", StringComparison.OrdinalIgnoreCase))
                    {
                        // Trim strips the letter and any existing sign from both ends, so "-12.5W"
                        // also gives "-12.5".
                        this._longitude = "-" + value.Trim(new char[]
                        {
                            'W',
                            'w',
                            '+',
                            '-'
                        });
                    }
                    else if (value.EndsWith("E", StringComparison.OrdinalIgnoreCase))
                    {
                        this._longitude = "+" + value.Trim(new char[]
                        {
                            'E',
                            'e',
                            '+',
                            '-'
                        });
                    }
                    else
                    {
                        this._longitude = value;
                    }
                    this.OnPropertyChanged("Longitude");
                    this.OnPropertyChanged("Coordinates");
                }
            }
        }

        public string Latitude
        {
            get
            {
                return this._latitude;
            }
            set
            {
                bool flag = this._latitude != value;
                if (flag)
                {
                    // Same rules as Longitude, with S negative and N positive.
                    bool flag2 = value.Contains("°");
                    if (flag2)
                    {
                        this._latitude = ParseDecimalCoordinates(value);
                    }
                    else if (value.EndsWith("S", StringComparison.OrdinalIgnoreCase))
                    {
                        this._latitude = "-" + value.Trim(new char[]
                        {
                            'S',
                            's',
                            '+',
                            '-'
                        });
                    }
                    else if (value.EndsWith("N", StringComparison.OrdinalIgnoreCase))
                    {
                        this._latitude = "+" + value.Trim(new char[]
                        {
                            'N',
                            'n',
                            '+',
                            '-'
                        });
                    }
                    else
                    {
                        this._latitude = value;
                    }
                    this.OnPropertyChanged("Latitude");
                    this.OnPropertyChanged("Coordinates");
                }
            }
        }

        [XmlIgnore]
        public string Coordinates
        {
            get
            {
                // Longitude comes first, then latitude.
                return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", new object[]
                {
                    this._longitude,
                    this._latitude
                });
            }
        }

        /// <summary>
        /// Splits at the degree sign, the apostrophe and the double quote, so "51° 30' 36\" N"
        /// gives 51 + round(30/60 + 36/3600, 4) = 51.51 and returns "+51.51".
        /// </summary>
        private static string ParseDecimalCoordinates(string s)
        {
            s = s.Trim();
            string[] array = s.Split(new char[]
            {
                '°'
            });
            string text2;
            // Split always returns at least one element; a missing minute or second part leaves
            // its text empty and counts as zero.
            if (array.Length >= 1)
            {
                text2 = array[0].Trim();
            }
            else
            {
                text2 = string.Empty;
            }
            if (array.Length >= 2)
            {
                array = array[1].Trim().Split(new char[]
                {
                    '\''
                });
            }
            else
            {
                array = null;
            }
            string text4 = string.Empty;
            if (array != null && array.Length >= 1)
            {
                text4 = array[0].Trim();
            }
            if (array != null && array.Length >= 2)
            {
                array = array[1].Trim().Split(new char[]
                {
                    '"'
                });
            }
            else
            {
                array = null;
            }
            string text6 = string.Empty;
            if (array != null && array.Length >= 1)
            {
                text6 = array[0].Trim();
            }
            string text8 = string.Empty;
            if (array != null && array.Length >= 2)
            {
                text8 = array[1].Trim();
            }
            double num = 0.0;
            // Parse failures are ignored and count as zero, using the current culture's number
            // format.
            double.TryParse(text2, out num);
            double num2 = 0.0;
            double.TryParse(text4, out num2);
            num2 /= 60.0;
            double num3 = 0.0;
            double.TryParse(text6, out num3);
            num3 /= 3600.0;
            // Only the minute/second fraction is rounded to four places; the whole degrees are
            // added unrounded.
            num = Math.Abs(num) + Math.Round(num2 + num3, 4, MidpointRounding.AwayFromZero);
            string text = text2.StartsWith("-", StringComparison.Ordinal) ? "-" : "+";
            // A W or S after the seconds mark makes the value negative; a minus sign typed before
            // the degrees also makes it negative.
            bool flag = text8.EndsWith("W", StringComparison.OrdinalIgnoreCase) || text8.EndsWith("S", StringComparison.OrdinalIgnoreCase);
            if (flag)
            {
                text = "-";
            }
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}", new object[]
            {
                text,
                num
            });
        }
    }
}

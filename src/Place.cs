/*
 * Stores a place's description and its longitude and latitude as signed decimal text. Each
 * coordinate setter accepts a degree-minute-second form, which is converted by
 * ParseDecimalCoordinates, or a number ending in a hemisphere letter, which gets a sign. Any other
 * text is kept as given. Either setter also raises a notification for Coordinates, which joins the
 * two values longitude first.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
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
                if (this._description != value)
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
                if (this._longitude != value)
                {
                    // A degree mark sends the whole text to the parser. Otherwise a trailing W
                    // becomes a leading minus, so "12.5W" is stored as "-12.5".
                    if (value.Contains("°"))
                    {
                        this._longitude = ParseDecimalCoordinates(value);
                    }
                    else if (value.EndsWith("W", StringComparison.OrdinalIgnoreCase))
                    {
                        // Trim strips only the ends, so a sign typed before the number is replaced
                        // rather than doubled. For example, "+8W" becomes "-8".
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
                    // Coordinates has no setter, so listeners bound to it learn of changes only
                    // from here and from the Latitude setter.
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
                if (this._latitude != value)
                {
                    if (value.Contains("°"))
                    {
                        this._latitude = ParseDecimalCoordinates(value);
                    }
                    else if (value.EndsWith("S", StringComparison.OrdinalIgnoreCase))
                    {
                        // Mirrors the longitude rules, with S giving a minus and N a plus. For
                        // example, "33.9S" becomes "-33.9".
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
                // Longitude comes first, so longitude "-0.12" and latitude "+51.5" give "-0.12,
                // +51.5".
                return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", new object[]
                {
                    this._longitude,
                    this._latitude
                });
            }
        }

        /// <summary>
        /// Splits the text on the degree, minute and second marks in turn and adds minutes/60 and
        /// seconds/3600 to the degrees. It returns a signed decimal string. For "51° 30' 15\" N",
        /// the pieces are 51, 30 and 15, giving 51 + 0.5042 and a result of "+51.5042".
        /// </summary>
        private static string ParseDecimalCoordinates(string s)
        {
            s = s.Trim();
            string[] array = s.Split(new char[]
            {
                '°'
            });
            string degreesText;
            if (array.Length >= 1)
            {
                degreesText = array[0].Trim();
            }
            else
            {
                degreesText = string.Empty;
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
            string minutesText = string.Empty;
            // When the text has no minute mark, the remainder after the degree mark still lands
            // here as the minutes text. For example, "12° 30" yields 30 minutes.
            if (array != null && array.Length >= 1)
            {
                minutesText = array[0].Trim();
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
            string secondsText = string.Empty;
            if (array != null && array.Length >= 1)
            {
                // For "12° 30' W", the text after the minute mark is "W", which has no second
                // mark, so "W" becomes the seconds text. It then fails to parse and counts as 0.
                secondsText = array[0].Trim();
            }
            // Without a seconds mark the hemisphere letter ends the whole text.
            string hemisphereText = s;
            if (array != null && array.Length >= 2)
            {
                hemisphereText = array[1].Trim();
            }
            double degrees = 0.0;
            // TryParse uses the current culture and leaves 0 when a piece is missing or not a
            // number, so unreadable parts add nothing.
            double.TryParse(degreesText, out degrees);
            double minutes = 0.0;
            double.TryParse(minutesText, out minutes);
            minutes /= 60.0;
            double seconds = 0.0;
            double.TryParse(secondsText, out seconds);
            seconds /= 3600.0;
            // Only the fraction is rounded, to four places, about ten metres on the ground. The
            // degrees are made positive so the sign can be applied once, below.
            degrees = Math.Abs(degrees) + Math.Round(minutes + seconds, 4, MidpointRounding.AwayFromZero);
            // The sign is read from the text, not the number, because "-0° 30'" parses to zero
            // degrees, which carries no sign. It still gives "-0.5".
            string sign = degreesText.StartsWith("-", StringComparison.Ordinal) ? "-" : "+";
            // A W or S at the end makes the value negative; a minus sign typed before
            // the degrees also makes it negative.
            if (hemisphereText.EndsWith("W", StringComparison.OrdinalIgnoreCase) || hemisphereText.EndsWith("S", StringComparison.OrdinalIgnoreCase))
            {
                sign = "-";
            }
            // The number is formatted in the current culture, so the decimal separator follows the
            // user's settings, as the parsing above does.
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}", new object[]
            {
                sign,
                degrees
            });
        }
    }
}

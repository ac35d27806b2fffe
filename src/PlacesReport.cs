using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The kinds of place map the places report writes.
    /// </summary>
    public enum PlacesReportType
    {
        Places,
        PlacesWithTimes,
        Lifetimes,
        PeopleMovements
    }

    /// <summary>
    /// Writes the places of people's facts as a KML map file.
    /// </summary>
    public static class PlacesReport
    {
        private static readonly XNamespace Kml = "http://www.opengis.net/kml/2.2";

        /// <summary>
        /// Writes the map of the given kind and returns the number of placemarks written; with
        /// none the file is still written, empty.
        /// </summary>
        public static int ExportPlaces(IEnumerable<Person> people, string fileName, PlacesReportType type)
        {
            // Every dated or undated fact of a person who is not private and whose place has
            // coordinates.
            var facts = people
                .Where(person => !person.IsPrivate)
                .SelectMany(person => person.Facts, (person, fact) => new { person, fact, point = GetPoint(fact.PlaceDetails) })
                .Where(item => item.point != null)
                .ToList();

            var document = new XElement(Kml + "Document");

            switch (type)
            {
                case PlacesReportType.Places:
                    // One mark per place, naming everything that happened there.
                    foreach (var place in facts.GroupBy(item => item.point))
                    {
                        document.Add(GetPlacemark(place.First().fact.PlaceDetails.Description,
                            string.Join("; ", place.Select(item => item.fact.LocalizedTag + " " + item.person.PrimaryName.FirstLast)),
                            null, new XElement(Kml + "Point", new XElement(Kml + "coordinates", place.Key))));
                    }
                    break;

                case PlacesReportType.PlacesWithTimes:
                    // One mark per dated fact, stamped with its date.
                    foreach (var item in facts.Where(item => item.fact.FactDate.StartDate.HasValue))
                    {
                        document.Add(GetPlacemark(item.person.PrimaryName.FirstLast, item.fact.FactTypeDateAndPlace,
                            new XElement(Kml + "TimeStamp", new XElement(Kml + "when", ToKmlDate(item.fact.FactDate.StartDate.Value))),
                            new XElement(Kml + "Point", new XElement(Kml + "coordinates", item.point))));
                    }
                    break;

                case PlacesReportType.Lifetimes:
                    // One mark per person at the place of birth, spanning birth to death.
                    foreach (var item in facts.Where(item => item.fact == item.person.Birth && item.fact.FactDate.StartDate.HasValue))
                    {
                        var span = new XElement(Kml + "TimeSpan", new XElement(Kml + "begin", ToKmlDate(item.fact.FactDate.StartDate.Value)));
                        if (item.person.Death.FactDate.StartDate.HasValue)
                        {
                            span.Add(new XElement(Kml + "end", ToKmlDate(item.person.Death.FactDate.StartDate.Value)));
                        }
                        document.Add(GetPlacemark(item.person.PrimaryName.FirstLast, item.person.BirthDateAndPlace, span,
                            new XElement(Kml + "Point", new XElement(Kml + "coordinates", item.point))));
                    }
                    break;

                case PlacesReportType.PeopleMovements:
                    // One line per person through the places of the dated facts, in date order.
                    foreach (var person in facts.Where(item => item.fact.FactDate.StartDate.HasValue).GroupBy(item => item.person))
                    {
                        var points = person.OrderBy(item => item.fact.FactDate.StartDate.Value).Select(item => item.point).ToList();
                        if (points.Count < 2)
                            continue;
                        document.Add(GetPlacemark(person.Key.PrimaryName.FirstLast, null, null,
                            new XElement(Kml + "LineString", new XElement(Kml + "coordinates", string.Join(" ", points)))));
                    }
                    break;
            }

            new XDocument(new XElement(Kml + "kml", document)).Save(fileName);
            return document.Elements().Count();
        }

        private static XElement GetPlacemark(string name, string description, XElement time, XElement geometry)
        {
            var placemark = new XElement(Kml + "Placemark", new XElement(Kml + "name", name ?? string.Empty));
            if (!string.IsNullOrEmpty(description))
                placemark.Add(new XElement(Kml + "description", description));
            if (time != null)
                placemark.Add(time);
            placemark.Add(geometry);
            return placemark;
        }

        /// <summary>
        /// The place as KML "longitude,latitude", or null when it has no usable coordinates.
        /// </summary>
        private static string GetPoint(Place place)
        {
            double latitude, longitude;
            if (place == null
                || !double.TryParse(place.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                || !double.TryParse(place.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                return null;

            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", longitude, latitude);
        }

        private static string ToKmlDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}

using System;
using System.Linq;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    public class CitationConverter : ConverterMarkupExtension<CitationConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
	  		string fullID = value as string ?? string.Empty;
			string last = parameter as string;
			// A null value is treated as an empty string. Text before the first '|' is the source id; the
			// remainder becomes the citation detail.
			string id = fullID.Split('|').FirstOrDefault();
			// Replace removes every occurrence of "id|", not only the leading one.
			fullID = fullID.Replace(id + "|", string.Empty);
			Source good;
			if (!string.IsNullOrEmpty(id))
			{
				good = Data.Instance.Sources.Find(id);
			}
			else
			{
				good = null;
			}
			// An empty id or an unknown source yields an empty string, never a partial citation.
			if (good == null)
			{
                return string.Empty;
			}
			// Only the exact parameter "...." asks for the CSV-escaped form; any other parameter
			// gives plain text.
			if (last != null && last == "....")
			{
				return string.Format(CultureInfo.CurrentCulture, ".\"{2} {1} {0}\". {3}.", good.Author, good.Title, good.Publisher, fullID).CSVSafeString();
			}
            return string.Format(CultureInfo.CurrentCulture, ".\"{2} {1} {0}\". {3}.", good.Author, good.Title, good.Publisher, fullID);
        }
    }
}

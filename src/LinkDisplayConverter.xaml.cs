using System;
using System.Globalization;
using System.Windows.Data;

namespace Telvozo.MyFamilyTree
{
  public class LinkDisplayConverter : ConverterMarkupExtension<LinkDisplayConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string link = value as string;

      if (string.IsNullOrEmpty(link))
      {
        // For null, empty or non-string values, Binding.DoNothing leaves the target's current
        // value in place.
        return Binding.DoNothing;
      }

      link = link.Replace("http://", string.Empty);
      link = link.Replace("https://", string.Empty);

      link = link.TrimEnd(new char[] { '/' });

      // For example, 35 characters left after stripping show as the first 30 followed by "...".
      if (link.Length > 30)
      {
        return link.Substring(0, 30) + "...";
      }

      return link;
    }
  }
}

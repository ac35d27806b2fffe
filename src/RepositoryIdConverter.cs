/*
 * Maps a repository id to its Repository in Data.Instance.Repositories and back, turning null or
 * empty ids into null.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
  public class RepositoryIdConverter : ConverterMarkupExtension<RepositoryIdConverter>
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string id = value as string;
      return string.IsNullOrEmpty(id) ? null : Data.Instance.Repositories.Find(id);
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A null repository gives an empty id; any other value must be a Repository.
      return value == null ? string.Empty : ((Repository)value).Id;
    }
  }
}

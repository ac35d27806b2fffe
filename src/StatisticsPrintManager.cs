using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using System.IO;

namespace Telvozo.MyFamilyTree
{
  internal static class StatisticsPrintManager
  {
    public static void PrintStats(Grid statisticsBorder, string heading)
    {
      FrameworkElement orig = statisticsBorder;
      // clone the border to avoid problems printing (probably none)
      FrameworkElement cloned = CloneElement(orig);

      // The size comes from the on-screen panel because the clone has never been laid out and has
      // no actual size.
      PrintableElement element = new() {
        ElementToPrint = cloned,
        Width = orig.ActualWidth,
        Height = orig.ActualHeight,
        Title = heading
      };

      PrintPreview preview = new(true);
      preview.LoadPreview(element);
      // show the dialog, from now on there is interaction with the user
      preview.ShowDialog();
    }

    /// <summary>
    /// Copies the element by writing it to XAML and reading it back.
    /// </summary>
    private static FrameworkElement CloneElement(FrameworkElement orig)
    {
      if(orig == null)
      {
        return null;
      }
      string xaml = XamlWriter.Save(orig);
      // Dropping the default namespace and x:Class attributes lets XamlReader load the text
      // without the compiled classes that x:Class points to.
      xaml = xaml.Replace(@"xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""", string.Empty);
      xaml = xaml.Replace(@" x:Class=""Telvozo.MyFamilyTree.BirthdayWishControl""", string.Empty); // strip out internal Class references
      xaml = xaml.Replace(@" x:Class=""Telvozo.MyFamilyTree.TimelineLanesPanel""", string.Empty); // strip out internal Class references
      xaml = xaml.Replace(@" x:Name=""PART_WishesGrid""", string.Empty); // PART_WishesGrid is a name which cannot be used twice in the same file
      xaml = xaml.Replace("<unreadable-1>", string.Empty);
      xaml = xaml.Replace("<unreadable-2>", "<unreadable-3>");
      xaml = xaml.Replace("<unreadable-4>", "<unreadable-5>");
      xaml = xaml.Replace("<unreadable-6>", "<unreadable-7>");
      StringReader stringReader = new(xaml);
      XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings());
      // Bindings and event handlers are not carried over by XamlWriter, so the clone is a static
      // copy.
      FrameworkElement ret = (FrameworkElement)XamlReader.Load(xmlReader);
      xmlReader.Close();
      return ret;
    }
  }
}

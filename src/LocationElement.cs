/*
 * A WPF Border that carries a settable Point in a plain backing field; nothing here reads or
 * updates it.
 */
namespace Telvozo.MyFamilyTree
{
    using System.Windows;
    using System.Windows.Controls;

    public class LocationElement : Border
    {
        private Point _location;

        public Point Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public LocationElement()
        {
        }
    }
}

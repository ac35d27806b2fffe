/*
 * Carries the filter text for a filter-changed event, set once when the arguments are built.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Windows;

    public class FilterChangedEventArgs : EventArgs
    {
        public string FilterText { get; private set; }

        public FilterChangedEventArgs(string filterText)
        {
            FilterText = filterText;
        }
    }
}

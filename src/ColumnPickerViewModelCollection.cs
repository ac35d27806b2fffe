/*
 * Wraps each grid column in a picker view model, in enumeration order; each loads its saved
 * visibility as it is added.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    public class ColumnPickerViewModelCollection : ObservableCollection<ColumnPickerViewModel>
    {
        public ColumnPickerViewModelCollection(ICollection<DataGridColumn> columns)
        {
            foreach(var column in columns)
                Add(new ColumnPickerViewModel(column));
        }
    }
}

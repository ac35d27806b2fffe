#region using
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#endregion

namespace Telvozo.MyFamilyTree {
	/// <summary>
	/// Creates a CSV file from the content in the DataGrid.
	/// </summary>
	/// <remark>
	/// CSV = Comma Separated Values.
	/// </remark>
	public static class CSVReport {
		/// <summary>
		/// Creates the CSV file from the content in the DataGrid.
		/// </summary>
		/// <param name="datagrid">The datagrid.</param>
		/// <param name="filename">The filename.</param>
		/// <param name="singleSelection">if set to <c>true</c> the DataGrid is set back to single selection afterwards, else it keeps multiple selection.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public static void CreateCSVFile(DataGrid datagrid, string filename, bool singleSelection) {
            string result;

            // SelectAll needs a selection mode that allows several rows, so Extended is set before
            // selecting.
            datagrid.SelectionMode = DataGridSelectionMode.Extended;

            datagrid.SelectAll(); //Select all cells

            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader; //Copy with headers

            ApplicationCommands.Copy.Execute(null, datagrid); //Select copy

            datagrid.UnselectAllCells(); //Deselect all cells

            // The copy goes through the system clipboard, so anything already on it is overwritten
            // and then cleared below.
            result = System.Windows.Forms.Clipboard.GetText(); //Read the copied data from the clipboard

            if (singleSelection) {
                datagrid.SelectionMode = DataGridSelectionMode.Single;
            }
            
            System.Windows.Clipboard.Clear(); //Delete the copied data

            using (StreamWriter writetext = new StreamWriter(filename, false, System.Text.Encoding.UTF8)) {
                // Cells are tab-separated on the clipboard; commas inside a cell are not escaped,
                // so such a cell splits into extra columns.
                writetext.WriteLine(result.Replace('\t', ',')); //Write the copied data to the text file with a seperator of ','
            }
        }
	}
}

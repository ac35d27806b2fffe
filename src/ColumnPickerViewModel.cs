/*
 * Exposes a DataGridColumn's visibility as a bindable bool stored in application settings. Each
 * column names its settings entry through the attached PersistKey property. Construction reads
 * that entry, and every real visibility change writes it back and saves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
    public class ColumnPickerViewModel
    {
        #region State

        /// <summary>
        /// Attached to each column so the view model can look up which settings entry holds that
        /// column's visibility.
        /// </summary>
        public static readonly DependencyProperty PersistKeyProperty =
            DependencyProperty.RegisterAttached(
            "PersistKey", typeof (string), typeof (ColumnPickerViewModel), new UIPropertyMetadata(string.Empty));

        public static string GetPersistKey(DependencyObject column)
        {
            return (string) column.GetValue(PersistKeyProperty);
        }

        public static void SetPersistKey(DependencyObject column, string value)
        {
            column.SetValue(PersistKeyProperty, value);
        }

        #endregion

        #region IsVisible

        /// <summary>
        /// IsVisible is a wrapper around the column's visibility and is what we bind to in the UI
        /// </summary>
        public bool IsVisible
        {
            get{return Column.Visibility == Visibility.Visible;}
            set 
            {
                var newVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                // Returning early skips a redundant save when the value is unchanged, including
                // during LoadState.
                if (Column.Visibility == newVisibility)
                    return;

                Column.Visibility = newVisibility;
                SaveState();
            }
        }

        #endregion

        /// <summary>
        /// Null when the header is not a string.
        /// </summary>
        public string Header { get { return Column.Header as string;} }

        private DataGridColumn column;

        private DataGridColumn Column { get { return column; } set { column = value; } }

        private string PersistKey { get { return GetPersistKey(Column); } }

        public ColumnPickerViewModel(DataGridColumn column)
        {
            Column = column;
            // LoadState goes through the IsVisible setter, so a stored value that differs from the
            // column's current visibility also triggers SaveState.
            LoadState();    
        }

        public void LoadState()
        {
            try {
                // A missing entry or a non-bool value throws and falls to the catch.
                IsVisible = (bool)Settings.Default[PersistKey];
            } catch(Exception ex) {
                Logger.LogInformation(string.Format(System.Globalization.CultureInfo.InvariantCulture,"Could not load visibility flag {0}", PersistKey));
                Logger.LogException(ex);
                // Falls back to visible so an unreadable setting never leaves a column hidden.
                IsVisible = true;
            }
        }

        public void SaveState()
        {
            try {
                Settings.Default[PersistKey] = IsVisible;
                // Failures are logged and swallowed, so the column keeps its new visibility even
                // if it was not stored.
                Settings.Default.Save();
            } catch(Exception ex) {
                Logger.LogInformation(string.Format(System.Globalization.CultureInfo.InvariantCulture,"Could not save visibility flag {0}", PersistKey));
                Logger.LogException(ex);
            }
        }
    }
}

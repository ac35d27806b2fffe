using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for FilterTextControl.xaml
    /// </summary>
    public sealed partial class FilterTextControl : UserControl
    {
        #region Events

        // Der Filter wurde zurückgesetzt
        public static readonly RoutedEvent ResetFilterEvent = EventManager.RegisterRoutedEvent(
            "ResetFilter", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilterTextControl));

        // Ein Tag soll hinzugefügt werden
        public static readonly RoutedEvent AddTagEvent = EventManager.RegisterRoutedEvent(
            "AddTag", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilterTextControl));

        // Person hinzufügen
        public static readonly RoutedEvent AddHomePersonEvent = EventManager.RegisterRoutedEvent(
            "AddHomePerson", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FilterTextControl));

        /// <summary>
        /// Kapselung des Events ResetFilter
        /// </summary>
        public event RoutedEventHandler ResetFilter
        {
            // These bubble, so any ancestor element can handle them without a reference to this
            // control.
            add { AddHandler(ResetFilterEvent, value); }
            remove { RemoveHandler(ResetFilterEvent, value); }
        }

        /// <summary>
        /// Kapselung des Events AddHomePerson
        /// </summary>
        public event RoutedEventHandler AddHomePerson
        {
            add { AddHandler(AddHomePersonEvent, value); }
            remove { RemoveHandler(AddHomePersonEvent, value); }
        }

        /// <summary>
        /// Kapselung des Events AddTag
        /// </summary>
        public event RoutedEventHandler AddTag
        {
            add { AddHandler(AddTagEvent, value); }
            remove { RemoveHandler(AddTagEvent, value); }
        }

        /// <summary>
        /// Raised when the filter text changes: the TextChanged event of the inner text box,
        /// which bubbles up through this control.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            add { AddHandler(TextBoxBase.TextChangedEvent, value); }
            remove { RemoveHandler(TextBoxBase.TextChangedEvent, value); }
        }

        #endregion

        /// <summary>
        /// Anzahl der Zeichen, ab der Vorschläge gezeigt werden
        /// </summary>
        public int MinLength
        {
            get { return FilterTextBox.MinimumPrefixLength; }
            set { FilterTextBox.MinimumPrefixLength = value; }
        }

        /// <summary>
        /// Property für den Filter-Text
        /// </summary>
        public string Text
        {
            get { return FilterTextBox.Text; }
            set { FilterTextBox.Text = value; }
        }

        /// <summary>
        /// Setzt die Textbox, ob es eine Textbox für Tags ist
        /// </summary>
        public bool IsTagBox
        {
            get;
            set;
        }

        /// <summary>
        /// Setzt die Textbox, ob es eine Textbox für Heimat ist
        /// </summary>
        public bool IsHomePersonBox
        {
            get;
            set;
        }

        #region Constructor

        public FilterTextControl()
        {
            InitializeComponent();
            // The text is empty at this point, so the search button shows and the clear button is
            // hidden.
            UpdateButtons();
        }

        #endregion

        #region FilterTextBox

        /// <summary>
        /// Der Benutzer hat den Filter zurückgesetzt
        /// </summary>
        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Den Filter zurücksetzen und Event auslösen
        /// </summary>
        public void Reset()
        {
            // Clearing the selection means the add buttons stay hidden until an entry is chosen
            // again, since UpdateButtons requires SelectedItem.
            FilterTextBox.SelectedItem = null;
            Text = string.Empty;
            FilterTextBox.Text = string.Empty;
            // Raised after the box is emptied, so ResetFilter handlers see an empty Text and no
            // selection.
            RaiseEvent(new RoutedEventArgs(FilterTextControl.ResetFilterEvent));
            UpdateButtons();
        }

        /// <summary>
        /// Der Filtertext wurde geändert
        /// </summary>
        private void AutoFilterTextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Den Filter-Button zeigen, wenn eine Eingabe da ist
            UpdateButtons();
        }

        /// <summary>
        /// Wechselt zum Eingabefeld
        /// </summary>
        public new void Focus()
        {
            // This hides UIElement.Focus. It only applies when called through a FilterTextControl
            // reference, and it moves focus into the inner box.
            FilterTextBox.Focus();
        }

        /// <summary>
        /// Aktualisiert die Schaltflächen
        /// </summary>
        private void UpdateButtons()
        {
            // FilterButton and SearchButton share column 1. Exactly one of them is visible: clear
            // when text exists, search when it is empty.
            FilterButton.Visibility = FilterTextBox.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            SearchButton.Visibility = FilterTextBox.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;

            // All three must hold. For example, a tag box with the text "Ann" but no chosen entry
            // keeps the button hidden.
            AddButton.Visibility = FilterTextBox.SelectedItem != null && IsTagBox && FilterTextBox.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            AddHomePersonButton.Visibility = FilterTextBox.SelectedItem != null && IsHomePersonBox && FilterTextBox.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Column 2 starts at width 0 in the XAML. IsTagBox and IsHomePersonBox set after
            // construction take effect only at the next UpdateButtons call.
            AddColumn.Width = IsTagBox || IsHomePersonBox ? new GridLength(24) : new GridLength(0);
        }

        /// <summary>
        /// Fügt den Text als Tag hinzu
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Raised before the box is cleared, so AddTag handlers can still read Text and the
            // selected entry. Clearing first would hand them empty input.
            RaiseEvent(new RoutedEventArgs(FilterTextControl.AddTagEvent));
            FilterTextBox.SelectedItem = null;
            FilterTextBox.Text = string.Empty;
            UpdateButtons();
        }

        /// <summary>
        /// Fügt den Text als Heimatperson hinzu
        /// </summary>
        private void AddHomePerson_Click(object sender, RoutedEventArgs e)
        {
            // Raised before clearing for the same reason as AddTag: handlers read the chosen
            // person from the box.
            RaiseEvent(new RoutedEventArgs(FilterTextControl.AddHomePersonEvent));
            FilterTextBox.SelectedItem = null;
            FilterTextBox.Text = string.Empty;
            UpdateButtons();
        }
        #endregion
    }
}

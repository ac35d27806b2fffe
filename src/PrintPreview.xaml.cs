/*
 * Lets the user pick a printer and options, renders a preview picture through a PrintCallback into
 * a temporary PNG, and prints with the same settings. The constructor fills the printer list and
 * picks the default queue. LoadPreview then sets the element and renders. Each option change
 * renders again through UpdatePreview. PrintButton_Click relies on the queue and flags the last
 * preview stored in the callback. Text goes through the story methods; other elements are rendered
 * by a PrintWrapper and printed whole or as a poster.
 */
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Shows how an element or a text will come out on the chosen printer, and prints it.
    /// </summary>
    public partial class PrintPreview : Window
    {
        private readonly PrintCallback _callback;
        private readonly PrintWrapper _wrapper;
        private PrintableElement _element;
        /// <summary>
        /// True only while the constructor runs, so Options_Changed does not render while the
        /// printer list is being filled and selected.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Creates the preview; only elements can be printed as a poster.
        /// </summary>
        /// <param name="allowPoster">Whether the poster option is offered.</param>
        public PrintPreview(bool allowPoster)
        {
            _loading = true;
            InitializeComponent();

            _callback = new PrintCallback();
            _wrapper = new PrintWrapper();
            // Every preview overwrites this one file, and UpdatePreview reads it back into the
            // picture.
            _callback.PreviewFileName = Path.Combine(Path.GetTempPath(), "MyFamilyTree Print.png");

            PosterCheckBox.Visibility = allowPoster ? Visibility.Visible : Visibility.Collapsed;

            try
            {
                LocalPrintServer server = new LocalPrintServer();
                // Lists both local queues and connected network queues.
                PrinterComboBox.ItemsSource = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }).ToList();
                PrintQueue defaultQueue = server.DefaultPrintQueue;
                // Matched by FullName because the default queue is a different object from the
                // listed ones; with no default queue, nothing matches and the selection is null.
                PrinterComboBox.SelectedItem = PrinterComboBox.Items.Cast<PrintQueue>().FirstOrDefault(queue => defaultQueue != null && queue.FullName == defaultQueue.FullName);
                // If no printer is selected, the first listed one is used. With an empty list the
                // selection stays null and printing stays disabled.
                if (PrinterComboBox.SelectedItem == null && PrinterComboBox.Items.Count > 0)
                {
                    PrinterComboBox.SelectedIndex = 0;
                }
            }
            catch (PrintSystemException exception)
            {
                // A print system failure is only logged; the window still opens, with no printer
                // selected.
                Logger.LogException(exception);
            }

            PrintButton.IsEnabled = PrinterComboBox.SelectedItem != null;
            _loading = false;
        }

        /// <summary>
        /// Sets what is to be printed and shows its first page.
        /// </summary>
        public void LoadPreview(PrintableElement element)
        {
            _element = element;
            UpdatePreview();
        }

        private void Options_Changed(object sender, RoutedEventArgs e)
        {
            if (!_loading)
            {
                UpdatePreview();
            }
        }

        /// <summary>
        /// Renders the preview picture for the chosen printer and options.
        /// </summary>
        private void UpdatePreview()
        {
            PrintQueue queue = PrinterComboBox.SelectedItem as PrintQueue;
            PrintButton.IsEnabled = queue != null;
            if (_element == null || queue == null)
            {
                return;
            }

            _callback.Queue = queue;
            _callback.Title = _element.Title;
            _callback.ShowFamilyCrest = FamilyCrestCheckBox.IsChecked == true;
            // A hidden poster box does not count even if it is checked.
            _callback.IsPoster = PosterCheckBox.IsVisible && PosterCheckBox.IsChecked == true;
            PagesText.Text = string.Empty;

            // Text ignores the poster option and is always previewed as a story.
            if (_element.TextToPrint != null)
            {
                _callback.PrintableTextRange = _element.TextToPrint;
                _callback.PrintPreviewStory();
            }
            else
            {
                // The flags are copied onto the element before the wrapper renders it, so the
                // rendering reflects them.
                _element.IsPoster = _callback.IsPoster;
                _element.ShowFamilyCrest = _callback.ShowFamilyCrest;
                _wrapper.RenderPrintWrapper(queue, _element);
                _callback.PrintableElement = _wrapper;

                if (_callback.IsPoster)
                {
                    _callback.PrintPreviewPoster();
                    // Shows the page grid, for example "3 x 2" for three columns and two rows.
                    PagesText.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} x {1}", _callback.Columns, _callback.Rows);
                }
                else
                {
                    _callback.PrintPreviewElement();
                }
            }

            // The picture is read into memory, so the file stays free for the next preview.
            BitmapImage picture = new BitmapImage();
            picture.BeginInit();
            picture.CacheOption = BitmapCacheOption.OnLoad;
            // Skips WPF's image cache, so the rewritten file at the same path is not shown stale;
            // OnLoad reads it fully at EndInit.
            picture.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            picture.UriSource = new Uri(_callback.PreviewFileName);
            picture.EndInit();
            PreviewImage.Source = picture;
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // The callback's queue is set only by UpdatePreview, so nothing prints before a
            // preview has been rendered.
            if (_element == null || _callback.Queue == null)
            {
                return;
            }

            if (_element.TextToPrint != null)
            {
                _callback.PrintStory();
            }
            else if (_callback.IsPoster)
            {
                // Uses the poster flag stored by the last preview.
                _callback.PrintPoster();
            }
            else
            {
                _callback.PrintElement();
            }

            Close();
        }
    }
}

/*
 * Shows a person's story read-only in a viewer and lets the user edit, save, delete and print it
 * in a rich text box, with annotations kept in an XML file beside the story file. Update and
 * LoadStory switch to the Reader view, load the story into the viewer document, apply the theme
 * colour, and then start annotations. The edit handlers stop annotations, load the text into the
 * editor and switch to the Editor view. PromptToSave compares the edited text with the stored
 * story before the editor is left. The annotation service, stream and store fields are shared
 * state: StartAnnotations opens them and StopAnnotations flushes and closes them, so every reload
 * stops annotations before starting them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telvozo.MyFamilyTree.Properties;
using Telvozo.MyFamilyTreeLocalization;
using System.Windows.Controls.Primitives;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// User control for displaying the story for a person.
    /// </summary>
    public partial class StoryViewer : UserControl, INotifyPropertyChanged, IDisposable 
    {
        #region Fields (7) 
        /// <summary>
        /// Created lazily over StoryView in StartAnnotations. StopAnnotations sets it to null only
        /// when it was enabled, so a disabled instance can be reused.
        /// </summary>
        AnnotationService _annotationService;
        /// <summary>
        /// Opened on the annotation file for reading and writing. StopAnnotations flushes and
        /// closes it but keeps the reference, and Dispose also disposes it.
        /// </summary>
        FileStream _annotationStream;
        /// <summary>
        /// Wraps _annotationStream. StopAnnotations treats a non-null value as the sign that the
        /// stream is still open.
        /// </summary>
        XmlStreamStore _annotationStore;
        Person _person;

        #endregion Fields 

        #region Properties (4) 

        /// <summary>
        /// Gets or sets the Person to display the story for.
        /// </summary>
        public Person Person
        {
            get
            {
                return _person;
            }
            set
            {
                _person = value;
                // IsNull raises no notification from its own setter, so it is announced here,
                // before Person.
                IsNull = _person == null;
                OnPropertyChanged("IsNull");
                OnPropertyChanged("Person");
            }
        }
        bool isNull;
        /// <summary>
        /// Plain flag with no change notification of its own. The Person setter keeps it in step.
        /// </summary>
        public bool IsNull
        {
            get { return isNull; }
            set { isNull = value; }
        }

        

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the StoryViewer class.
        /// </summary>
        public StoryViewer()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the control itself, for example Person and
            // IsNull.
            DataContext = this;
            // Gives the control's text the language of the current UI culture, through its IETF
            // tag.
            this.Language = XmlLanguage.GetLanguage(LocalizationManager.CurrentUICulture.IetfLanguageTag);

            FontsComboBox.SelectedItem = Settings.Default.StoryFontFamily;

            // Clearing the temporary data folder releases the annotation file through
            // StopAnnotations.
            FoldersManager.TemporaryDataFolderClearedEvent += FoldersManager_TemporaryDataFolderClearedEvent;

            // A theme change recolours the reader text in ThemeManager_ThemeChanged.
            ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
        }
        #endregion Constructors 

        #region Events (1) 

        /// <summary>
        /// Event for when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events 

        #region Event Handlers (20) 
        private void FoldersManager_TemporaryDataFolderClearedEvent(object sender, EventArgs e)
        {
            StopAnnotations();
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Page widths follow the borders minus a margin. Math.Max keeps them from going
            // negative: a viewer border 15 wide gives 0, not -5.
            StoryRichTextBox.Document.PageWidth = Math.Max(0, StoryEditBorder.ActualWidth - 50);
            StoryView.Document.PageWidth = Math.Max(0, StoryViewBorder.ActualWidth - 20);
        }
        /// <summary>
        /// Event to take care of clicking a hyperlink on the story.
        /// </summary>
        void Hyperlink_MouseClick(object sender, RoutedEventArgs e)
        {
            // Only hyperlink sources are handled, and the link's original URI string is passed to
            // the web search.
            if (e.Source is Hyperlink)
            {
                Hyperlink hyperlink = e.Source as Hyperlink;
                InternetHelper.SearchWeb(hyperlink.NavigateUri.OriginalString);
            }
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. Update always stops annotations, and LoadStory returns
            // early while the control is hidden, so hiding only releases the annotation file.
            Update();
        }

        private void ThemeManager_ThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            // Applies the theme's standardFontColor resource to the whole reader document. An
            // empty document is skipped.
            TextRange range = new TextRange(StoryView.Document.ContentStart, StoryView.Document.ContentEnd);
            range.Select(StoryView.Document.ContentStart, StoryView.Document.ContentEnd);
            if (!range.IsEmpty)
            {
                range.ApplyPropertyValue(TextElement.ForegroundProperty, TryFindResource("standardFontColor"));
            }
        }
        /// <summary>
        /// Event to show the edit buttons to create a new story.
        /// </summary>
        void NewStory_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens without a person or for a read-only one.
            if (this.Person != null)
            {
                if (this.Person.IsReadOnly)
                {
                    return;
                }
                if (!this.Person.HasStory)
                {
                    // The new Story exists only in memory until SaveStory writes it.
                    this.Person.Story = new Story();
                }
                LoadStoryTextToFlowDocument(StoryRichTextBox.Document);
                StoryViewManager.Instance.CurrentView = StoryViewManager.StoryView.Editor;
                StoryRichTextBox.Focus();
            }
        }
        /// <summary>
        /// Event to show the Delete Story dialog to confirm deleting the story.
        /// </summary>
        void DeleteStoryButton_Click(object sender, RoutedEventArgs e)
        {
            // The story is deleted only when the user answers Yes.
            MessageBoxResult YesNo = MessageBox.WPFMessageBox.Show(Res.StoryView_ConfirmDelete,
                Res.StoryView_Story,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (YesNo == MessageBoxResult.Yes)
            {
                this.Person.DeleteStory();
            }
        }
        /// <summary>
        /// Event to cancel editing and revert to viewing the story.
        /// </summary>
        void CancelStoryButton_Click(object sender, RoutedEventArgs e)
        {
            // PromptToSave returns false only on Cancel. After Yes (saved) or No (discarded), the
            // reader reloads the stored story and the view returns to Reader.
            if (PromptToSave(MessageBoxButton.YesNoCancel))
            {
                LoadStory();
                StoryViewManager.Instance.CurrentView = StoryViewManager.StoryView.Reader;
            }
        }
        /// <summary>
        /// Event to show the edit buttons for editing the story.
        /// </summary>
        void EditStoryButton_Click(object sender, RoutedEventArgs e)
        {
            // Annotations are released before the editor takes over. They start again the next
            // time LoadStory runs.
            StopAnnotations();

            LoadStoryTextToFlowDocument(StoryRichTextBox.Document);

            StoryViewManager.Instance.CurrentView = StoryViewManager.StoryView.Editor;
            StoryRichTextBox.Focus();
        }
        /// <summary>
        /// Event to show the print preview dialog for printing the story.
        /// </summary>
        void PrintStoryButton_Click(object sender, RoutedEventArgs e)
        {
            PrintStory();
        }
        /// <summary>
        /// Event to show the print preview dialog for printing the story.
        /// </summary>
        void PrintCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PrintStory();
        }
        /// <summary>
        /// Event to save the story.
        /// </summary>
        void SaveStoryButton_Click(object sender, RoutedEventArgs e)
        {
            SaveStory();
        }
        /// <summary>
        /// Event to change the font of the story when the user selects a different font.
        /// </summary>
        void FontsComboBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The chosen font applies only to the current selection in the editor.
            StoryRichTextBox.Selection.ApplyPropertyValue(Control.FontFamilyProperty, FontsComboBox.SelectedValue);
        }
        /// <summary>
        /// Event to update the state of the buttons when the story changes.
        /// </summary>
        void StoryRichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }
        /// <summary>
        /// Event to update the state of the buttons when the text changes.
        /// </summary>
        void StoryRichTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// When the selection mixes values, GetPropertyValue returns DependencyProperty.UnsetValue.
        /// The type checks then leave the matching button unchecked and the combo box unchanged.
        /// </summary>
        void UpdateButtons()
        {
            object fontFamily = StoryRichTextBox.Selection.GetPropertyValue(FlowDocument.FontFamilyProperty);
            if (fontFamily != null && fontFamily is FontFamily)
                FontsComboBox.SelectedItem = fontFamily;

            object fontStyle = StoryRichTextBox.Selection.GetPropertyValue(FlowDocument.FontStyleProperty);
            ItalicButton.IsChecked = fontStyle != null && fontStyle is FontStyle && ((FontStyle)fontStyle) == FontStyles.Italic;

            object weight = StoryRichTextBox.Selection.GetPropertyValue(FlowDocument.FontWeightProperty);
            BoldButton.IsChecked = weight != null && weight is FontWeight && ((FontWeight)weight) == FontWeights.Bold;

            // Reset first, then checked only when the first decoration in the collection is an
            // underline.
            UnderlineButton.IsChecked = false;
            object textDecorationCollection = StoryRichTextBox.Selection.GetPropertyValue(Paragraph.TextDecorationsProperty);
            if (textDecorationCollection != null && (textDecorationCollection is TextDecorationCollection) &&
                ((TextDecorationCollection)textDecorationCollection).Count > 0 &&
                ((TextDecorationCollection)textDecorationCollection)[0].Location == TextDecorationLocation.Underline)
                UnderlineButton.IsChecked = true;

            UpdateBulletButtons();

            object horizontalAlignment = StoryRichTextBox.Selection.GetPropertyValue(Block.TextAlignmentProperty);

            // In a right-to-left UI, the left and right buttons swap meaning. There,
            // TextAlignment.Right checks AlignLeftButton and TextAlignment.Left checks
            // AlignRightButton.
            AlignLeftButton.IsChecked = horizontalAlignment != null && (horizontalAlignment is TextAlignment) && (((TextAlignment)horizontalAlignment) == (LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft ? TextAlignment.Right : TextAlignment.Left));
            AlignCenterButton.IsChecked = horizontalAlignment != null && (horizontalAlignment is TextAlignment) && (((TextAlignment)horizontalAlignment) == TextAlignment.Center);
            AlignRightButton.IsChecked = horizontalAlignment != null && (horizontalAlignment is TextAlignment) && (((TextAlignment)horizontalAlignment) == (LocalizationManager.CurrentUIFlowDirection == FlowDirection.RightToLeft ? TextAlignment.Left : TextAlignment.Right));
            AlignFullButton.IsChecked = horizontalAlignment != null && (horizontalAlignment is TextAlignment) && (((TextAlignment)horizontalAlignment) == TextAlignment.Justify);
        }

        /// <summary>
        /// Walks up the TextElement parents from the selection start to the first ListItem. Decimal
        /// numbering checks NumberingButton, and any other marker style checks BulletsButton. If no
        /// list is found, both are cleared.
        /// </summary>
        void UpdateBulletButtons()
        {
            TextElement parent = StoryRichTextBox.Selection.Start.Parent as TextElement;

            while (parent != null)
            {
                if (parent is ListItem)
                {
                    ListItem listItem = parent as ListItem;

                    NumberingButton.IsChecked = listItem.List.MarkerStyle == TextMarkerStyle.Decimal;
                    BulletsButton.IsChecked = !(listItem.List.MarkerStyle == TextMarkerStyle.Decimal);

                    return;
                }

                parent = parent.Parent as TextElement;
            }

            BulletsButton.IsChecked = false;
            NumberingButton.IsChecked = false;
        }



        #endregion Methods 
        /// <summary>
        /// Keeps the story file's directory and base name and swaps the extension for .xml. For
        /// example, "Stories\Ann Lee (12).xaml" gives "Stories\Ann Lee (12).xml".
        /// </summary>
        static string GetAnnotationStreamFromStoryFile(string p)
        {
            string fileName = Path.GetFileNameWithoutExtension(p) + @".xml";
            fileName = Path.Combine(Path.GetDirectoryName(p), fileName);
            return fileName;
        }
        /// <summary>
        /// Disables any enabled service before enabling it with a new store. It returns quietly
        /// when there is no person, no story or no directory. Failures are logged, not thrown.
        /// </summary>
        void StartAnnotations()
        {
            if (_annotationService == null)
            {
                _annotationService = new AnnotationService(StoryView);
            }

            if (_annotationService.IsEnabled)
            {
                _annotationService.Disable();
            }

            string annotationFileName;
            try
            {
                if (this.Person != null)
                {
                    if (this.Person.HasStory)
                    {
                        annotationFileName = GetAnnotationStreamFromStoryFile(this.Person.Story.AbsolutePath);

                        if (!Directory.Exists(Path.GetDirectoryName(annotationFileName)))
                        {
                            return;
                        }

                        // OpenOrCreate makes the first viewing create the file. The stream stays
                        // open for as long as annotations are enabled.
                        _annotationStream = new FileStream(annotationFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        _annotationStore = new XmlStreamStore(_annotationStream);
                        _annotationService.Enable(_annotationStore);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.LogInformation("Story Annotation file generation failed!");
            }
        }

        /// <summary>
        /// The store is flushed before its underlying stream is flushed and closed. Errors are
        /// logged so callers can continue.
        /// </summary>
        void StopAnnotations()
        {
            try
            {
                // close the _annotationStream that the _annotationStore works with
                if (_annotationStore != null)
                {
                    _annotationStore.Flush();
                    _annotationStore = null;
                    _annotationStream.Flush();
                    _annotationStream.Close();
                }

                if (_annotationService != null && _annotationService.IsEnabled)
                {
                    _annotationService.Disable();
                    // Dropping the service makes the next StartAnnotations build a fresh one over
                    // StoryView.
                    _annotationService = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        public void Update()
        {
            StopAnnotations();

            // The story loads only while the application shows one of the two story views. Other
            // views just release annotations.
            if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyStoryView ||
                ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonPhotosAndStoryView)
            {
                LoadStory();
            }
        }
        void LoadStory()
        {
            // A hidden control does not load. The IsVisibleChanged handler calls Update again once
            // the control is shown.
            if (!this.IsVisible)
            {
                return;
            }

            StopAnnotations();

            // The view switches to Reader before the text is loaded into the viewer document.
            StoryViewManager.Instance.CurrentView = StoryViewManager.StoryView.Reader;

            // Load the Text
            LoadStoryTextToFlowDocument(StoryView.Document);

            TextRange all = new TextRange(StoryView.Document.ContentStart, StoryView.Document.ContentEnd);
            all.Select(StoryView.Document.ContentStart, StoryView.Document.ContentEnd);
            if (!all.IsEmpty)
            {
                all.ApplyPropertyValue(TextElement.ForegroundProperty, TryFindResource("standardFontColor"));
            }

            // Started last, once the viewer document holds the loaded and recoloured text.
            StartAnnotations();
        }

        void SaveStory()
        {
            if (this.Person == null)
            {
                return;
            }
            // The range covers the whole editor document, which Story.Save writes out.
            TextRange range = new TextRange(StoryRichTextBox.Document.ContentStart, StoryRichTextBox.Document.ContentEnd);

            // A new Story replaces the old one on each save, and the file name is built from the
            // full name and id, for example "Ann Lee (12).xaml".
            this.Person.Story = new Story();

            string indexFileName = new StringBuilder(this.Person.PrimaryName.FullName + @" (" + this.Person.Id + @")").Append(@".xaml").ToString();
            this.Person.Story.Save(range, indexFileName);

            // Raised on the person so views bound to StoryFlowDocument refresh after the save.
            this.Person.OnPropertyChanged("StoryFlowDocument"); // update UI if we just saved the story
        }

        /// <summary>
        /// Returns false only when the user picks Cancel. With no person, or when the editor is not
        /// showing, no prompt appears and the result is true. Annotations are stopped whenever true
        /// is returned.
        /// </summary>
        public bool PromptToSave(MessageBoxButton buttons=MessageBoxButton.YesNoCancel)
        {
            if (this.Person != null)
            {
                if (StoryViewManager.Instance.CurrentView == StoryViewManager.StoryView.Editor)
                {
                    TextRange storyView = new TextRange(StoryRichTextBox.Document.ContentStart, StoryRichTextBox.Document.ContentEnd);

                    // Gives the comparison below a Story to read when the person has none yet.
                    if (!this.Person.HasStory)
                    {
                        this.Person.Story = new Story();
                    }

                    // TrimEnd with an empty array trims white space, so a difference only in
                    // trailing line breaks does not trigger the prompt. For example, editor text
                    // "Hello\r\n" matches a stored "Hello".
                    if (this.Person.Story.StoryText.TrimEnd(new char[0]) != storyView.Text.TrimEnd(new char[0]))
                    {
                        MessageBoxResult result = MessageBox.WPFMessageBox.Show(Res.PersonPhotoStoryView_SaveChanges, Res.PersonPhotoStoryView_Save, buttons, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResult.Yes)
                        {
                            SaveStory();
                        }
                        // Yes and No both fall through and return true.
                        if (result == MessageBoxResult.Cancel) return false;
                    }
                }
            }
            StopAnnotations();
            return true;
        }

        /// <summary>
        /// Clears the target and both the viewer and editor documents, so only the target ends up
        /// holding the story. Story.Load then fills a range that spans the cleared target.
        /// </summary>
        void LoadStoryTextToFlowDocument(System.Windows.Documents.FlowDocument flowDocument)
        {
            // clear
            flowDocument.Blocks.Clear();

            if (StoryView.Document != null)
            {
                StoryView.Document.Blocks.Clear();
            }

            if (StoryRichTextBox.Document != null)
            {
                StoryRichTextBox.Document.Blocks.Clear();
            }

            if (flowDocument != null)
            {
                if (this.Person != null)
                {
                    if (this.Person.Story != null)
                    {
                        TextRange storyView = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                        this.Person.Story.Load(storyView, this.Person);
                    }
                }
            }
        }

        /// <summary>
        /// Method for printing the story in the RichTextBox.
        /// </summary>
        void PrintStory()
        {
            // Private persons are not printed. The reader document is printed, not the editor
            // contents.
            if (this.Person.IsPrivate)
            {
                return;
            }

            TextRange range = new TextRange(StoryView.Document.ContentStart, StoryView.Document.ContentEnd);

            PrintableElement printableElement = new PrintableElement();

            // The title combines the localized label with the person's first and last name.
            printableElement.Title = Res.StoryViewer_StoryFor + " " + this.Person.PrimaryName.FirstLast;

            printableElement.TextToPrint = range;

            PrintPreview printPreview = new PrintPreview(false);
            printPreview.LoadPreview(printableElement);
            // The preview opens as a modal dialog, so this handler waits until it closes.
            printPreview.ShowDialog();
        }

        #region Methods (3) 

        // Protected Methods (1) 

        /// <summary>
        /// Method for disposing the annotation store.
        /// </summary>
        /// <param name="disposing">Whether or not we are disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The annotation store and stream are released only on an explicit Dispose. The
            // finalizer path returns without touching them.
            if (!disposing)
            {
                return;
            }

            if (_annotationStore != null)
            {
                _annotationStore.Dispose();
            }
            if (_annotationStream != null)
            {
                _annotationStream.Dispose();
            }
        }

        #endregion Methods 
        public void Dispose()
        {
            // SuppressFinalize follows because the managed resources were just released.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Methods (2) 

        // Private Methods (2) 

        /// <summary>
        /// Method for invoking the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised when there are no subscribers.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion Methods 

    }
}

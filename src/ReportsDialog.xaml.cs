using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TelvozoLocalizationResources = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for ReportsDialog.xaml
    /// </summary>
	public sealed partial class ReportsDialog : UserControl
    {
        public WebReportOptions Options { get; set; }

        /// <summary>
        /// Constant used to get the active WebBrowser in case of multiple WebBrowsers being used
        /// </summary>
        private static readonly System.Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        /// <summary>
        /// Reading this property has a side effect. When nothing is selected it selects the first
        /// person, so it returns null only when the list is empty.
        /// </summary>
        private Person SelectedPerson
        {
            get
            {
                //do the default selection (first item in the list) only if nothing else selected
                if (PeopleListBox.SelectedItem == null)
                {
                    if (!PeopleListBox.HasItems)
                        return null;
                    else
                    {
                        PeopleListBox.SelectedIndex = 0;
                    }
                }
                return (Person)PeopleListBox.SelectedItem;
            }
        }

        /// <summary>
        /// Gets the selected family.
        /// </summary>
        /// <value>The selected family.</value>
        private Family SelectedFamily
        {
            // This follows the same rule as SelectedPerson: the first family is selected on
            // demand, and null means the list is empty.
            get
            {
                if (FamilyListBox.SelectedItem == null)
                {
                    if (!FamilyListBox.HasItems)
                        return null;
                    else
                    {
                        FamilyListBox.SelectedIndex = 0; //selected index changed event doesn't trigger (even though family list box has items)
                    }
                }
                return (Family)FamilyListBox.SelectedItem;
            }
        }

        /// <summary>
        /// Gets the report type of the checked option.
        /// </summary>
        private WebReportType ReportType
        {
            // The radio buttons share one group, so at most one is checked and the order of these
            // checks does not change the result. None is returned when no button is checked.
            get
            {
                if (this.Family.IsChecked == true)
                    return WebReportType.Family;
                if (this.Person.IsChecked == true)
                    return WebReportType.Person;
                if (this.PeopleList.IsChecked == true)
                    return WebReportType.People;
                if (this.Relatives.IsChecked == true)
                    return WebReportType.Relatives;
                if (this.Story.IsChecked == true)
                    return WebReportType.Story;
                if (this.MarriageList.IsChecked == true)
                    return WebReportType.MarriageList;
                if (this.Birthdays.IsChecked == true)
                    return WebReportType.Birthdays;
                if (this.Ahnentafel.IsChecked == true)
                    return WebReportType.Ahnentafel;
                if (this.DistinctivePeople.IsChecked == true)
                    return WebReportType.DistinctivePeople;
                if (this.ToDoList.IsChecked == true)
                    return WebReportType.ToDoList;
                if (this.Places.IsChecked == true)
                    return WebReportType.Places;
                if (this.Sources.IsChecked == true)
                    return WebReportType.Sources;
                if (this.Timeline.IsChecked == true)
                    return WebReportType.Timeline;
                if (this.PersonTimeline.IsChecked == true)
                    return WebReportType.PersonTimeline;
                if (this.Discrepancies.IsChecked == true)
                    return WebReportType.Discrepancies;

                return WebReportType.None;
            }
        }

        /// <summary>
        /// Options is created before InitializeComponent so that it already exists when bindings
        /// declared in the XAML are resolved.
        /// </summary>
        public ReportsDialog()
        {
            this.Options = new WebReportOptions();

            this.InitializeComponent();

            // Setting the control as its own DataContext lets the XAML bind to properties such as
            // Options.
            this.DataContext = this;

            var collectionView = new ListCollectionView((System.Collections.IList)Data.Instance.People);

            this.PeopleListBox.ItemsSource = collectionView;

            var familiesCollectionViewForReport = new ListCollectionView((System.Collections.IList)Data.Instance.Families);

            this.FamilyListBox.ItemsSource = familiesCollectionViewForReport;

        }

        /// <summary>
        /// Handles the Click event of the ExportButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // CurrentAction is set to Exporting for the whole export and cleared afterwards, so
            // the rest of the application can see that an export is running.
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.Exporting;
            Export();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        /// <summary>
        /// Handles the Click event of the PreviewButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            CreatePreview();
        }

        /// <summary>
        /// Handles the Click event of the PrintButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // The preview is rebuilt first so that the printed page matches the current report
            // type and selection and not an earlier preview. Printing waits until it has loaded.
            if (AllOptionsSet())
            {
                System.Windows.Navigation.LoadCompletedEventHandler handler = null;
                handler = (s, args) =>
                {
                    this.ReportPreviewBrowser.LoadCompleted -= handler;
                    PrintReport();
                };
                this.ReportPreviewBrowser.LoadCompleted += handler;
                CreatePreview();
            }
            else
            {
                PrintReport();
            }
        }

        /// <summary>
        /// Handles the Click event of the CloseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing the dialog returns the user to the diagram and clears the current action.
            this.OptionsButton.IsChecked = false; //resetting this to make sure it's not checked the next time the report is visible
            ApplicationViewManager.Instance.ShowDiagramView();
            ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }

        /// <summary>
        /// Handles the Click event of the BackButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            this.OptionsButton.IsChecked = false;
        }

        /// <summary>
        /// Called when [visible changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This handler runs both when the control is shown and when it is hidden. Each time it
            // resets the options panel, the preview page and the report options.
            OptionsButton.IsChecked = false;

            // The browser goes back to the index page, so a preview from an earlier visit is not
            // shown.
            this.ReportPreviewBrowser.NavigateToString(TelvozoLocalizationResources.HTMLReport_Index);

            // The family view is rebuilt over the current Data.Instance.Families so that the list
            // reflects the data as it is now, and any earlier family selection is dropped.
            var collectionView = new ListCollectionView((System.Collections.IList)Data.Instance.Families);
            this.FamilyListBox.ItemsSource = collectionView;

            Options.Reset();
        }

        private void CreatePreview()
        {
            if (AllOptionsSet())
            {
                // The preview is always written to the same temp file name, so each preview
                // overwrites the last one.
                string fileName = FoldersManager.GetTempFileName("Preview.html");

                // Options is reset before it is filled so that settings from an earlier run do not
                // carry into this report.
                Options.Reset();

                Options.SelectedPerson = this.SelectedPerson;
                Options.SelectedFamily = this.SelectedFamily;

                Options.ReportType = this.ReportType;

                // Only the preview path sets IsPreview, which lets the report generator tell a
                // preview apart from an exported file.
                Options.IsPreview = true;

                WebReport.CreateReport(Options, fileName);

                LoadPreview(fileName);
            }
        }
        /// <summary>
        /// opens dialog for saving generated report
        /// </summary>
        private void Export()
        {
            if (!AllOptionsSet())
            {
                return;
            }

            // The dialog returns null when the user cancels. Only the first returned path is used.
            string[] fileNames = FileDialog.ShowDialog(FileDialog.FileDialogMode.Save, FileDialog.FileType.Html, TelvozoLocalizationResources.Dialogs_Export, String.Empty);

            string fileName = null;

            if (fileNames != null)
            {
                fileName = fileNames[0];
            }

            // An empty or missing path means no report is written and no prompt is shown.
            if (!String.IsNullOrEmpty(fileName))
            {
                Options.Reset();

                Options.SelectedFamily = this.SelectedFamily;
                Options.SelectedPerson = SelectedPerson;
                Options.ReportType = this.ReportType;

                WebReport.CreateReport(Options, fileName);

                MessageBoxResult messageResult = MessageBox.WPFMessageBox.Show(TelvozoLocalizationResources.Reports_DoYouWantToViewTheReport, TelvozoLocalizationResources.Dialogs_ExportResult, MessageBoxButton.YesNo, MessageBoxImage.None);

                if (messageResult == MessageBoxResult.Yes)
                {
                    // The exported file is opened with whatever handler the system has for it.
                    ProcessHelper.StartProcess(fileName);
                }
            }
        }

        /// <summary>
        /// Family reports need a family, and person-based reports need a person. Every other type
        /// needs no selection and always passes. Reading SelectedPerson or SelectedFamily here may
        /// select the first list item as a side effect.
        /// </summary>
        private bool AllOptionsSet()
        {
            // The type is read once so that every case tests the same value.
            WebReportType currentType = ReportType;

            switch (currentType)
            {
                case WebReportType.Family:
                    return (SelectedFamily != null);

                case WebReportType.Ahnentafel:
                case WebReportType.Relatives:
                case WebReportType.Narrative:
                case WebReportType.Story:
                case WebReportType.Person:
                case WebReportType.PersonTimeline:
                    return (SelectedPerson != null);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Prints the report's image.
        /// </summary>
        private void PrintReport()
        {
            // Document stays null until the browser has loaded a page, and in that case printing
            // does nothing.
            if (this.ReportPreviewBrowser.Document != null)
            {
                IServiceProvider serviceProvider = (IServiceProvider)this.ReportPreviewBrowser.Document;
                Guid serviceGuid = SID_SWebBrowserApp;
                Guid iid = typeof(SHDocVw.IWebBrowser2).GUID;
                // The WPF WebBrowser has no print command of its own. The document is asked, as an
                // IServiceProvider, for the SWebBrowserApp service to get the IWebBrowser2 of the
                // browser that hosts it, and that interface exposes ExecWB.
                SHDocVw.IWebBrowser2 printBrowser = (SHDocVw.IWebBrowser2)serviceProvider.QueryService(ref serviceGuid, ref iid);

                object o2 = null;
                object o1 = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Print.html"); //URL to location to print template

                // PROMPTUSER shows the print dialog, so the user picks the printer or cancels
                // before anything is printed.
                printBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref o1, ref o2);
            }
        }

        /// <summary>
        /// The file is read and passed as a string instead of being navigated to by path. If the
        /// read fails the exception is swallowed and the browser keeps showing the previous page.
        /// </summary>
        private void LoadPreview(string fileName)
        {
            try
            {
                using (FileStream htmlFile = new FileStream(fileName, FileMode.Open))
                {
                    using (StreamReader r = new StreamReader(htmlFile))
                    {
                        ReportPreviewBrowser.NavigateToString(r.ReadToEnd());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The COM IID in the Guid attribute must match IServiceProvider exactly, or the cast of
        /// the browser document will fail.
        /// </summary>
        [System.Runtime.InteropServices.ComImport]
        [System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [System.Runtime.InteropServices.Guid("6d5140c1-7436-11ce-8034-00aa006009fa")] // must have this ID for IID_IServiceProvider
        internal interface IServiceProvider
        {
            //IUnknown value for service is the reference to SWebBrowserApp
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid guidService, ref Guid riid);
        }
    }
}

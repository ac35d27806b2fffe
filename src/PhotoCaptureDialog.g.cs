namespace Telvozo.MyFamilyTree {
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;
    using System.IO;
    using System;
    using Telvozo.MyFamilyTreeLocalization.Properties;
    using System.Windows.Media.Animation;
    using System.ComponentModel;
    using WPFWebcam;
    using System.Diagnostics;
    
    
    /// <summary>
    /// Interaction logic for PhotoCaptureDialog.xaml
    /// </summary>
    public partial class PhotoCaptureDialog : System.Windows.Controls.UserControl, System.IDisposable, System.Windows.Markup.IComponentConnector {
        
        private WPFWebcam.Webcam webcam;
        
        public PhotoCaptureDialog() {
            InitializeRuntime();
            InitializeInstance(this);
            this.InitializeComponent();
            this.FilterTextBox1.FilterTextBox.ItemsSource = Data.Instance.Family.PeopleCollection;
            this.webcam = new WPFWebcam.Webcam();
            this.webcam.CreateWebcam(this.imgVideo);
        }
        
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Reset();
            Telvozo.MyFamilyTree.ApplicationViewManager.Instance.ShowDiagramView();
            Telvozo.MyFamilyTree.ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
        }
        
        private void FilterTextBox_ResetFilter(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void PreviewClick(object sender, System.Windows.RoutedEventArgs e) {
            this.result.IsEnabled = false;
            this.tick.Visibility = System.Windows.Visibility.Collapsed;
            this.webcam = new WPFWebcam.Webcam();
            this.webcam.CreateWebcam(this.imgVideo);
            bool webcamStarted = this.webcam.Start();
            if (webcamStarted) {
                this.bntPreview.Visibility = System.Windows.Visibility.Collapsed;
                this.bntCapture.Visibility = System.Windows.Visibility.Visible;
                this.settings.Visibility = System.Windows.Visibility.Visible;
            }
            else {
                MessageBox.WPFMessageBox.Show(Telvozo.MyFamilyTreeLocalization.Properties.Resources.WebCamCapture_StartException, Telvozo.MyFamilyTreeLocalization.Properties.Resources.WebCamCapture_Webcam, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        
        private void CaptureClick(object sender, System.Windows.RoutedEventArgs e) {
            this.bntPreview.Visibility = System.Windows.Visibility.Visible;
            this.bntCapture.Visibility = System.Windows.Visibility.Collapsed;
            this.result.IsEnabled = true;
            this.settings.Visibility = System.Windows.Visibility.Collapsed;
            this.webcam.Stop();
            this.webcam = null;
        }
        
        private void SettingsClick(object sender, System.Windows.RoutedEventArgs e) {
            this.webcam.Source();
        }
        
        private void AddPhotoClick(object sender, System.Windows.RoutedEventArgs e) {
            this.result.IsEnabled = false;
            Person selectedPerson = (Person)this.FilterTextBox1.FilterTextBox.SelectedItem;
            if (this.imgVideo.Source == null) {
                return;
            }
            System.Windows.Media.Imaging.BitmapSource bitmap = (System.Windows.Media.Imaging.BitmapSource)this.imgVideo.Source;
            System.Windows.Media.Imaging.JpegBitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
            encoder.QualityLevel = 100;
            string path = FoldersManager.GetTempFileName(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78106));
            System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
            encoder.Save(fileStream);
            fileStream.Dispose();
            if (FileExtensions.IsImageFileSupported(path)) {
                Photo newPhoto = new Photo(path);
                if (selectedPerson != null) {
                    if (selectedPerson.HasPrimaryImage) {
                        foreach (Photo oldAvatar in selectedPerson.Photos) {
                            oldAvatar.IsAvatar = false;
                        }
                    }
                    newPhoto.IsAvatar = true;
                    newPhoto.Tags.Add(selectedPerson.Id);
                    newPhoto.SaveProperties();
                    selectedPerson.Photos.Add(newPhoto);
                    selectedPerson.PrimaryImage = string.Empty;
                    selectedPerson.OnPropertyChanged(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78118));
                    selectedPerson.OnPropertyChanged(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78134));
                }
                else {
                    newPhoto.SaveProperties();
                    Data.Instance.Family.PhotoCollection.Add(newPhoto);
                }
            }
            this.FilterTextBox1.Reset();
            FoldersManager.TryDeleteFile(path);
            this.tick.Visibility = System.Windows.Visibility.Visible;
        }
        
        private void Reset() {
            this.FilterTextBox1.Reset();
            if (this.webcam != null) {
                this.webcam.Stop();
            }
            this.webcam = null;
            this.bntPreview.Visibility = System.Windows.Visibility.Visible;
            this.bntCapture.Visibility = System.Windows.Visibility.Collapsed;
            this.settings.Visibility = System.Windows.Visibility.Collapsed;
            this.tick.Visibility = System.Windows.Visibility.Collapsed;
            this.imgVideo.Source = null;
        }
        
        protected virtual void Dispose(bool disposing) {
            if (disposing && this.webcam != null) {
                this.webcam.Dispose();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        static void InitializeRuntime() {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.kwt();
        }
    }
}

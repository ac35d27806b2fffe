/*
 * A user control whose only code-behind action returns the application to the diagram view,
 * through the shared ApplicationViewManager instance, when its close button is clicked.
 */
using Telvozo.MyFamilyTreeLocalization;
using System.Windows;
using System.Windows.Controls;


namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Interaction logic for FamilyAudioAndVideoView.xaml
    /// </summary>
    public sealed partial class FamilyAudioAndVideoView : UserControl
    {
        public FamilyAudioAndVideoView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.ShowDiagramView();
        }
    }
}

/*
 * Code-behind for a user control whose close button returns the application to the diagram view
 * through the shared view manager.
 */
namespace Telvozo.MyFamilyTree
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FamilyAttachmentsView.xaml
    /// </summary>
    public sealed partial class FamilyAttachmentsView : UserControl
    {
        public FamilyAttachmentsView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationViewManager.Instance.ShowDiagramView();
        }
    }
}

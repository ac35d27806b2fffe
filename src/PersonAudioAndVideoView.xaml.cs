using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
  /// <summary>
  /// Interaction logic for PersonAudioAndVideoView.xaml.
  /// </summary>
  public sealed partial class PersonAudioAndVideoView : UserControl
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public PersonAudioAndVideoView()
    {
      // InitializeComponent loads the XAML and wires CloseButton's Click to CloseButton_Click;
      // without it the panel is empty and Close does nothing.
      this.InitializeComponent();
    }

    /// <summary>
    /// Closes the PersonAudioAndVideoView revealing the DiagramView.
    /// </summary>
    /// <param name="sender"> a <see cref="Button"/></param>
    /// <param name="e"></param>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // The view manager owns which panel is on screen, so this panel asks it for the diagram
      // instead of hiding itself.
      ApplicationViewManager.Instance.ShowDiagramView();
    }
  }
}

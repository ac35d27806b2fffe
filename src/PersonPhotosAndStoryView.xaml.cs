/*
 * Keeps the story editor bound to the current person in the shared people collection, and returns
 * to the diagram view on close only when the save prompt returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree {
  public sealed partial class PersonPhotosAndStoryView:UserControl {
    public PersonPhotosAndStoryView() {
      InitializeComponent();
      Data.Instance.People.CurrentChanged+=new EventHandler(People_CurrentChanged);
    }

    private void People_CurrentChanged(object sender,EventArgs e) {
      Person person=Data.Instance.People.Current;
      // A null current person leaves the editor on the previous one.
      if(person!=null) {
        this.StoryEditor.Person=person;
        this.StoryEditor.Update();
      }
    }

    private void CloseButton_Click(object sender,RoutedEventArgs e) {
      if(this.StoryEditor.PromptToSave(MessageBoxButton.YesNoCancel)) {
        ApplicationViewManager.Instance.ShowDiagramView();
      }
    }
  }
}

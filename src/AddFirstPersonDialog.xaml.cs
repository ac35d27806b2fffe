/*
 * Builds a first Person from the dialog's name, gender, birth date and birth place inputs. It
 * marks the person living or not by birth year, adds them to the shared people collection as
 * current, and switches to the chart view. Showing the dialog in the new-family view focuses the
 * name box and resets family data, and closing clears the inputs before closing the file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telvozo;

namespace Telvozo.MyFamilyTree {
  public sealed partial class AddFirstPersonDialog:UserControl {

    public AddFirstPersonDialog() {
      InitializeComponent();
      /* Provides a blank date-point */
      BirthInputDatePicker.Value=new CustomDate();
    }

    private void AddButton_Click(object sender,RoutedEventArgs e) {
      Person person = new Person((string)NamesInputTextBox.Text,(string)SurnameInputTextBox.Text);
      bool? male=MaleRadioButton.IsChecked;
      if(male.HasValue) {
        if(male.Value) {
          person.Biology.Gender=Gender.Male;
        }
      }
      // Female is checked after male, so it wins if both report checked; if neither is checked,
      // the gender is left unset.
      bool? female=FemaleRadioButton.IsChecked;
      if(female.HasValue) {
        if(female.Value) {
          person.Biology.Gender=Gender.Female;
        }
      }
      person.Birth.PlaceDetails.Description=(string)BirthPlaceInputTextBox.Text;

      person.IsLiving=true;

      CustomDate date=BirthInputDatePicker.Value;
      if(date!=null) {
        person.Birth.FactDate=date;
        if(person.Birth.FactDate.StartDate.HasValue) {
          // Living only if born after the current year minus MaxLivingAge: with a setting of 120
          // in 2024, a 1904 birth gives false and 1905 gives true. With no start date, the person
          // stays living.
          person.IsLiving=(person.Birth.FactDate.StartDate.Value.Year>DateTime.Now.Year-Properties.Settings.Default.MaxLivingAge);
        }
      }
      Reset();

      Data.Instance.People.Add(person);
      Data.Instance.People.Current=person;
      // Raised after Current is set, so listeners see the new person.
      Data.Instance.People.OnContentChanged();
      ApplicationViewManager.Instance.CurrentView=ApplicationViewManager.ApplicationView.Chart;
    }

    private void UserControl_IsVisibleChanged(object sender,DependencyPropertyChangedEventArgs e) {
      if(ApplicationViewManager.Instance.CurrentView==ApplicationViewManager.ApplicationView.NewFamily) {
        NamesInputTextBox.Focus();
        Data.Instance.Family.ResetDataCollection();
      }
    }

    /* Closes the Family container object */
    private void CloseFamily(object sender,RoutedEventArgs e) {
      Reset();
      FileManager.Close();
    }

    /* Resets the input fields */
    private void Reset() {
      NamesInputTextBox.Clear();
      SurnameInputTextBox.Clear();
      BirthInputDatePicker.Value=new CustomDate();
      BirthPlaceInputTextBox.Clear();
      MaleRadioButton.IsChecked=true;
    }
  }
}

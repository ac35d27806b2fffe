/*
 * Drives a dialog where the user picks two people from the family's people collection and sees how
 * they are related in a result box. A Calculate click reads both picks and answers the same-person
 * and current-spouse cases directly. Otherwise it builds a generation-set list for each person,
 * measures the distance each way, and reduces the two distances to a shared depth and a generation
 * gap. ProcessResults turns those numbers, the genders and which side is deeper into a kinship
 * phrase, with a separate Finnish path when the UI culture is fi-FI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telvozo.MyFamilyTreeLocalization;
using Res = Telvozo.MyFamilyTreeLocalization.Properties.Resources;

namespace Telvozo.MyFamilyTree
{
  /// <summary>
  /// Interaction logic for RelationshipCalculatorDialog.xaml
  /// </summary>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public sealed partial class RelationshipCalculatorDialog
  {
    /// <summary>
    /// Initializes new instance of RelationshipCalculatorDialog class.
    /// </summary>
    public RelationshipCalculatorDialog()
    {
      InitializeComponent();

      // Both pickers share the same people collection, so either side can select any person,
      // including the same one twice.
      FilterTextBox1.FilterTextBox.ItemsSource = Data.Instance.Family.PeopleCollection; 
      FilterTextBox2.FilterTextBox.ItemsSource = Data.Instance.Family.PeopleCollection;
    }

    private void CalculateButton_Click( object sender, RoutedEventArgs e )
    {
      CalculateRelationship();
    }

    private void CancelButton_Click( object sender, RoutedEventArgs e )
    {
      // Clears the pickers before leaving, so the dialog opens empty next time, then returns to
      // the diagram view and clears the current action.
      Reset();
      ApplicationViewManager.Instance.ShowDiagramView();
      ApplicationViewManager.Instance.CurrentAction = ApplicationViewManager.ApplicationAction.None;
    }

    private void CalculateButton_Reset( object sender, RoutedEventArgs e )
    {
      Reset();
    }

    private void FilterTextBox_ResetFilter( object sender, RoutedEventArgs e )
    {
      // Only the previous answer is cleared when a filter is reset; the other picker keeps its
      // selection.
      ResultTextBox.Text = string.Empty;
    }

    private void Reset()
    {
      FilterTextBox1.Reset();
      FilterTextBox2.Reset();

      ResultTextBox.Clear();
    }

    private void CalculateRelationship()
    {
      Person person1         = default(Person);
      Person person2         = default(Person);
      List<GenerationSet> gs1 = default(List<GenerationSet>);
      List<GenerationSet> gs2 = default(List<GenerationSet>);
      int d1                 = default(int);
      int d2                 = default(int);
      bool f                 = default(bool);

      // The result box is cleared first, so an early return below leaves it empty rather than
      // showing a stale answer.
      ResultTextBox.Clear();

      // SelectedItem is null when nothing is picked, and the method then returns silently.
      person1 = (Person)FilterTextBox1.FilterTextBox.SelectedItem;
      person2 = (Person)FilterTextBox2.FilterTextBox.SelectedItem;

      if ( person1 == null )
      {
        return;
      }

      if ( person2 == null )
      {
        return;
      }

      // Compares references, so the same person picked in both boxes gives the self text.
      if ( person1 == person2 )
      {
        ResultTextBox.Text = Res.RelationshipCalculatorDialog_Self;
        return;
      }

      // Only person1's current spouses are searched; the lowercased spouse/partner label fills the
      // middle slot of the summary format.
      if ( person1.CurrentSpouses.Contains( person2 ) )
      {
        ResultTextBox.Text = string.Format( CultureInfo.CurrentCulture, Res.RelationshipCalculatorDialog_ResultSummary, person1.PrimaryName.FirstLast, Res.SpousePartner.ToLower(), person2.PrimaryName.FirstLast );
        return;
      }

      // Distances are taken in both directions; their difference shows which person lies further
      // from the common link.
      gs1 = GenerationSetHelper.GetGenerationSetList( person1 );
      gs2 = GenerationSetHelper.GetGenerationSetList( person2 );

      d1 = GenerationSetHelper.GetDistance( gs1, gs2 );
      d2 = GenerationSetHelper.GetDistance( gs2, gs1 );

      // Only both distances being zero counts as unrelated; if just one is zero, the calculation
      // continues with a depth of 0.
      if ( d1 == 0 && d2 == 0 )
      {
        ResultTextBox.Text = Res.RelationshipCalculatorDialog_NotRelated;
        return;
      }

      // Example: d1 = 3 and d2 = 1 give depth d = 1, gap r = 2 and f = true, so ProcessResults
      // takes its c == 1, r == 2, deeper-side path.
      int d = Math.Min( d1, d2 );
      int r = Math.Abs( d1 - d2 );
      f = d1 > d2;

      // The genders are passed swapped: person2's gender becomes gender1 and person1's becomes
      // gender2, so the chosen word follows person1's gender.
      string textResult = ProcessResults( d, r, person2.Biology.Gender, person1.Biology.Gender, f );

      ResultTextBox.Text = string.Format( CultureInfo.CurrentCulture, Res.RelationshipCalculatorDialog_ResultSummary, person1.PrimaryName.FirstLast, textResult, person2.PrimaryName.FirstLast );
    }

    /// <summary>
    /// Maps depth c and gap r to a phrase. c == 0 is a direct line, c == 1 covers siblings and
    /// aunts, uncles, nieces and nephews, and larger c gives cousins. isYAncestor picks the
    /// descendant-side words, and gender2 picks the gendered form.
    /// </summary>
    private static string ProcessResults( int c, int r, Gender gender1, Gender gender2, bool isYAncestor )
    {
      string result = default(string);
      string ma     = default(string);
      string cousin = default(string);

      // Compares the exact IETF tag, so only the fi-FI culture takes the Finnish path; every other
      // culture uses the resource-based English-style phrasing below.
      if ( LocalizationManager.CurrentUICulture.IetfLanguageTag == "fi-FI" )
      {
        return ProcessResultsFI( c, r, gender1, gender2, isYAncestor );
      }

      // Starts from the parent word and switches to the child word when isYAncestor is set; r then
      // adds grand or great-grand prefixes.
      if ( c == 0 )
      {
        result = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Father : Res.RelationshipCalculatorDialog_Mother;

        if ( isYAncestor )
        {
          result = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Son : Res.RelationshipCalculatorDialog_Daughter;

          switch ( r )
          {
            case 1:
              return result;

            case 2:
              return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C0DGrand, result );

            case 3:
              return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C0DGreatGrand, result );

            default:
              // Example: r = 5 gives a count of 3 placed before the repeated great-grand label and
              // the base word.
              return string.Format( CultureInfo.CurrentCulture, "{0} {1} {2}", r - 2, Res.RelationshipCalculatorDialog_C0DXGreatGrand, result );
          }
        }

        switch ( r )
        {
          case 1:
            return result;

          case 2:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C0AGrand, result );

          case 3:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C0AGreatGrand, result );

          default:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1} {2}", r - 2, Res.RelationshipCalculatorDialog_C0AXGreatGrand, result );
        }
      }

      // With c == 1, a gap of 0 means siblings; larger gaps add great prefixes to the aunt/uncle
      // or niece/nephew word.
      if ( c == 1 )
      {
        ma = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Uncle : Res.RelationshipCalculatorDialog_Aunt;

        if ( isYAncestor )
        {
          ma = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Nephew : Res.RelationshipCalculatorDialog_Niece;

          switch ( r )
          {
            case 0:
              return ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Brother : Res.RelationshipCalculatorDialog_Sister;

            case 1:
              return ma;

            case 2:
              return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C1DGreat, ma );

            case 3:
              return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C1DGreatGreat, ma );

            default:
              // Example: r = 4 gives a count of 3 before the repeated great label and the niece or
              // nephew word.
              return string.Format( CultureInfo.CurrentCulture, "{0} {1} {2}", r - 1, Res.RelationshipCalculatorDialog_C1DXGreat, ma );
          }
        }

        switch ( r )
        {
          case 0:
            return ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Brother : Res.RelationshipCalculatorDialog_Sister;

          case 1:
            return ma;

          case 2:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C1AGreat, ma );

          case 3:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1}", Res.RelationshipCalculatorDialog_C1AGreatGreat, ma );

          default:
            return string.Format( CultureInfo.CurrentCulture, "{0} {1} {2}", r - 1, Res.RelationshipCalculatorDialog_C1AXGreat, ma );
        }
      }

      // From here c is at least 2. The cousin ordinal is c - 1, and r counts how many times
      // removed.
      cousin = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_CousinMale : Res.RelationshipCalculatorDialog_CousinFemale;

      if ( r != 0 )
      {
        // Example: c = 3 and r = 1 fill the removed format with 2, the gendered cousin word and 1.
        return string.Format( CultureInfo.CurrentCulture, Res.RelationshipCalculatorDialog_XCousinXRemoved, c - 1, cousin, r );
      }

      if ( c == 2 )
      {
        // c == 2 with no gap is a plain first cousin, so no ordinal format is used.
        return cousin;
      }

      // Example: c = 4 and r = 0 fill the cousin format with ordinal 3.
      return string.Format( CultureInfo.CurrentCulture, Res.RelationshipCalculatorDialog_XCousin, c - 1, cousin );
    }

    /// <summary>
    /// Uses the same split on c and r as ProcessResults, but many branches return fixed literals or
    /// bare numbers instead of resource strings. gender1, the other person's gender, also picks the
    /// c == 1 forms.
    /// </summary>
    private static string ProcessResultsFI( int c, int r, Gender gender1, Gender gender2, bool isYAncestor )
    {
      string result = default(string);
      string ma = default(string);
      string prefix = default(string);
      string suffix = default(string);

      if ( c == 0 )
      {
        result = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Father : Res.RelationshipCalculatorDialog_Mother;

        if ( isYAncestor )
        {
          result = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Son : Res.RelationshipCalculatorDialog_Daughter;

          switch ( r )
          {
            case 1:
              return result;

            case 2:
              return "BarnBarn";

            case 3:
              return "Isotavarava-BarnBarn";

            default:
              // For descendants beyond great-grand, only the count r - 2 is returned.
              return string.Format( CultureInfo.CurrentCulture , "{0}", r - 2 );
          }
        }

        switch ( r )
        {
          case 1:
            return result;

          case 2:
            return string.Format( CultureInfo.CurrentCulture , "{0}", result );

          case 3:
            return string.Format( CultureInfo.CurrentCulture , "{0}", result );

          default:
            return string.Format( CultureInfo.CurrentCulture , "{0} {1}", result, r - 2 );
        }
      }

      if ( c == 1 )
      {
        // On the niece/nephew side, the text is built from a prefix chosen by gender1 and a suffix
        // chosen by gender2.
        if ( isYAncestor )
        {
          suffix = ( gender2 == Gender.Female ) ? "" : "";
          prefix = string.Empty;

          switch ( r )
          {
            case 0:
              return ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Brother : Res.RelationshipCalculatorDialog_Sister;

            case 1:
              prefix = ( gender1 == Gender.Female ) ? "" : "";
              return prefix + suffix;

            case 2:
              prefix = ( gender1 == Gender.Female ) ? "" : "";
              return prefix + suffix;

            case 3:
              prefix = ( gender1 == Gender.Female ) ? "" : "";
              return prefix + suffix;

            default:
              prefix = ( gender1 == Gender.Female ) ? "" : "";
              return string.Format( CultureInfo.CurrentCulture , "{0} {1} {2}", prefix, suffix, r - 1 );
          }
        }

        ma = ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Uncle : Res.RelationshipCalculatorDialog_Aunt;

        switch ( r )
        {
          case 0:
            return ( gender2 == Gender.Male ) ? Res.RelationshipCalculatorDialog_Brother : Res.RelationshipCalculatorDialog_Sister;

          case 1:
            // For a gap of 1, a male relative seen from a female person gets a fixed literal in
            // place of the uncle resource.
            if ( gender2 == Gender.Male && gender1 == Gender.Female )
            {
              ma = "";
            }
            return ma;

          case 2:
            return string.Format( CultureInfo.CurrentCulture , "{0} Sisar", ma );

          case 3:
            return string.Format( CultureInfo.CurrentCulture , "{0} Sisaren Sisar", ma );

          default:
            return string.Format( CultureInfo.CurrentCulture , "{0} {1}", ma, r - 1 );
        }
      }

      // The second and third cousin cases with no gap return fixed literals before the generic
      // numeric fallbacks below.
      if ( c == 2 && r == 0 )
      {
        return "";
      }

      if ( c == 3 && r == 0 )
      {
        return "";
      }

      // The remaining cousin cases return only the ordinal c - 1 formatted as a number, whatever
      // the gap.
      if ( r == 0 )
      {
        return string.Format( CultureInfo.CurrentCulture , "{0}", c - 1 );
      }

      if ( r == 1 )
      {
        return string.Format( CultureInfo.CurrentCulture , "{0}", c - 1 );
      }

      return string.Format( CultureInfo.CurrentCulture , "{0}", c - 1 );
    }
  }
}

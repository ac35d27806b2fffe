/*
 * Pairs an existing person with an incoming person that was matched as its duplicate. HasValue
 * tells whether both sides are set. DataDifferences compares the two people on these fields: the
 * full name, the birth and death date text and place descriptions, Biology, and the joined
 * summaries of all facts. It returns true at the first mismatch.
 */
namespace Telvozo.MyFamilyTree
{
   public struct DuplicatePersonPair
   {
     #region Properties

    public Person OldPerson { get; set; }
    public Person NewPerson { get; set; }

    /// <summary>
    /// A default struct has both persons null, so this is false until both are assigned.
    /// </summary>
    public bool HasValue
      {
        get { return (NewPerson != null && OldPerson != null); }
      }

    /// <summary>
    /// Checks if the data of the two persons differ
    /// </summary>
    public bool DataDifferences
      {
        get
          {
            //Should only be done if both objects are present
            if (OldPerson == null || NewPerson == null)
              return false;

            //Name
            if (OldPerson.PrimaryName.ExtendedFullName != NewPerson.PrimaryName.ExtendedFullName)
              return true;

            //Analysis of birth/death date and place, biology, as well as all facts
            if (OldPerson.Birth.FactDate.TextSummary != NewPerson.Birth.FactDate.TextSummary)
              return true;

            if (OldPerson.Birth.PlaceDetails.Description != NewPerson.Birth.PlaceDetails.Description)
              return true;

            if (OldPerson.Death.FactDate.TextSummary != NewPerson.Death.FactDate.TextSummary)
              return true;

            if (OldPerson.Death.PlaceDetails.Description != NewPerson.Death.PlaceDetails.Description)
              return true;

            if (OldPerson.Biology != NewPerson.Biology)
              return true;

            // Fact summaries are joined in enumeration order, so the same facts in a different
            // order count as a difference. For example, "A","B" against "B","A" gives "AB" against
            // "BA", which returns true.
            string oldFactDesc = string.Empty;
            string newFactDesc = string.Empty;
            var oldFactList = OldPerson.AllFacts;
            var newFactList = NewPerson.AllFacts;

            foreach (var fact in oldFactList)
              oldFactDesc += fact.TextSummary;

            foreach (var fact in newFactList)
              newFactDesc += fact.TextSummary;

            if (oldFactDesc != newFactDesc)
              return true;

            return false;
          }
      }
     #endregion
   }

}

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The kinds of HTML report the reports dialog, the backup, the sources and the timeline views
    /// ask for.
    /// </summary>
    public enum WebReportType
    {
        None,
        Family,
        Person,
        Relatives,
        Ahnentafel,
        Story,
        PersonTimeline,
        MarriageList,
        Birthdays,
        DistinctivePeople,
        ToDoList,
        Places,
        Sources,
        People,
        Discrepancies,
        Timeline,
        Narrative
    }

    /// <summary>
    /// Sort column of the people list report (setting Reports_PeopleListSortOrder).
    /// </summary>
    public enum PeopleListColumnSort
    {
        LastName,
        FirstName,
        BirthDate,
        DeathDate,
        BirthPlace,
        DeathPlace
    }

    /// <summary>
    /// Sort column of the places report (setting Reports_PlacesSortOrder).
    /// </summary>
    public enum PlacesColumnSort
    {
        PlaceDescription,
        NumberOfFacts
    }
}

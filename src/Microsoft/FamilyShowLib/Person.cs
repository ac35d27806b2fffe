namespace Microsoft.FamilyShowLib
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// A person as the FamilyShow file stores it (read by FamilyShowImport).
    /// </summary>
    [Serializable]
    public class Person
    {
        private List<Photo> _photos = new List<Photo>();
        private List<Relationship> _relationships = new List<Relationship>();

        public Person()
        {
            // This default constructor MUST exist
            // for the serializer to work properly
            IsLiving = true;
        }

        [XmlAttribute]
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string NickName { get; set; }

        public string Suffix { get; set; }

        public Gender Gender { get; set; }

        public bool IsLiving { get; set; }

        public DateTime? BirthDate { get; set; }

        public string BirthPlace { get; set; }

        public DateTime? DeathDate { get; set; }

        public string DeathPlace { get; set; }

        public Story Story { get; set; }

        public List<Photo> Photos
        {
            get { return _photos; }
        }

        public List<Relationship> Relationships
        {
            get { return _relationships; }
        }
    }

    /// <summary>
    /// The people of a FamilyShow file.
    /// </summary>
    [Serializable]
    public class PeopleCollection : List<Person>
    {
    }
}

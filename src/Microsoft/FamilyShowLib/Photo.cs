namespace Microsoft.FamilyShowLib
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using Telvozo.MyFamilyTree;

    /// <summary>
    /// A photo of a person in a FamilyShow file.
    /// </summary>
    [Serializable]
    public class Photo
    {
        public string RelativePath { get; set; }

        /// <summary>
        /// The file in the temporary data folder, where the family file was extracted.
        /// </summary>
        [XmlIgnore]
        public string FullyQualifiedPath
        {
            get
            {
                return RelativePath == null ? string.Empty : Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, RelativePath);
            }
        }
    }
}

namespace Microsoft.FamilyShowLib
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using Telvozo.MyFamilyTree;

    // The Story class defines a single story folder in a person or event.
    [Serializable]
    public class Story
    {
        private string _relativePath;

        /// <summary>
        /// XmlIgnore keeps the computed absolute path out of saved files, so only the relative path
        /// is stored.
        /// </summary>
        [XmlIgnore]
        public string AbsolutePath
        {
            get
            {
                if (_relativePath != null)
                {
                    // The absolute path is rebuilt on every read, so it follows whatever data
                    // folder FoldersManager reports at that moment.
                    return Path.Combine(FoldersManager.Instance.TemporaryDataFolderPath, this.RelativePath);
                }
                else
                {
                    // A story without a path yields an empty string, never null.
                    return string.Empty;
                }
            }
        }

        public string RelativePath
        {
            get
            {
                return _relativePath;
            }
            set
            {
                _relativePath = value;
            }
        }

        public Story()
        {
            // This default constructor MUST exist
            // for the serializer to work properly            
        }
    }
}

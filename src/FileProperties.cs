/*
 * Records file metadata: software name, format version, creation and last-saved dates, and a
 * numeric revision. ContentChanged works like the one on FamilyProperties, carrying either null or
 * replacement file properties. The auto-properties raise no change notifications. RevisionString
 * is excluded from XML.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public class FileProperties : NotifyPropertyChangedBase
    {
        public const string DefaultSoftwareName = "My Family Tree";
        public const string CurrentFileVersion = "1.5";

        #region Content Changed Event Handling Stuff
        public event EventHandler<FilePropertiesContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Passes null, so handlers receive no replacement FileProperties.
        /// </summary>
        public void OnContentChanged()
        {
            if (ContentChanged != null) ContentChanged(this, new FilePropertiesContentChangedEventArgs(null));
        }

        public void OnContentChanged(FileProperties newFile)
        {
            if (ContentChanged != null) ContentChanged(this, new FilePropertiesContentChangedEventArgs(newFile));
        }
        #endregion


        public string SoftwareName { get; set; }
        public string Version { get; set; }
        public DateTime LastSavedDate { get; set; }
        public DateTime CreationDate { get; set; }
        public double Revision { get; set; }

        [XmlIgnore]
        public string RevisionString
        {
            // The format follows the user's culture. For example, a Revision of 1.5 shows as "1.5"
            // under en-US but "1,5" under de-DE.
            get { return this.Revision.ToString(CultureInfo.CurrentCulture); }
        }

    }
}

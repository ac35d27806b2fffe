using System;
using System.Xml.Serialization;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public class FamilyProperties : NotifyPropertyChangedBase
    {
        private string _description;
        private string _title;
        private string _copyright;
        private Photo _familyCrest;

        public string Description
        {
            get { return _description; }
            set
            {
                // The equality check means assigning the current value again raises no
                // notifications.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(Properties.Resources.STR_ChangedValue);
                    OnPropertyChanged(Properties.Resources.STR_RequiredSave);
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(Properties.Resources.STR_ChangedValue);
                    OnPropertyChanged(Properties.Resources.STR_RequiredSave);
                }
            }
        }

        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright != value)
                {
                    _copyright = value;
                    // Unlike the other setters, this one does not signal that a save is required.
                    OnPropertyChanged(Properties.Resources.STR_ChangedValue);
                }
            }
        }

        public Photo FamilyCrest
        {
            get { return _familyCrest; }
            set
            {
                if (_familyCrest != value)
                {
                    _familyCrest = value;
                    OnPropertyChanged(Properties.Resources.STR_ChangedValue);
                    OnPropertyChanged(Properties.Resources.STR_RequiredSave);
                }
            }
        }


        /// <summary>
        /// This is derived from FamilyCrest, so it is not written to XML.
        /// </summary>
        [XmlIgnore]
        public bool HasFamilyCrest
        {
            get
            {
                // A crest object whose RelativePath is null or empty counts as no crest.
                if (FamilyCrest == null) return false;
                return !string.IsNullOrEmpty(FamilyCrest.RelativePath);
            }
        }

        /// <summary>
        /// Full path of the crest image, or null without a crest; the properties dialog shows it.
        /// </summary>
        [XmlIgnore]
        public string FamilyCrestPath
        {
            get { return HasFamilyCrest ? FamilyCrest.FullyQualifiedPath : null; }
        }

        /// <summary>
        /// Plain auto-properties that raise no change notifications when set.
        /// </summary>
        public string CurrentPersonId { get; set; }
        public string HomePersonId { get; set; }

        #region Content Changed Event Handling Stuff
        public event EventHandler<FamilyPropertiesContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Raises the event with null replacement properties, so handlers must allow
        /// NewFamilyProperties to be null.
        /// </summary>
        public void OnContentChanged()
        {
            // With no subscribers the event is null, and the check makes the call do nothing.
            if (ContentChanged != null) ContentChanged(this, new FamilyPropertiesContentChangedEventArgs(null));
        }

        public void OnContentChanged(FamilyProperties newFamilyProperties)
        {
            if (ContentChanged != null) ContentChanged(this, new FamilyPropertiesContentChangedEventArgs(newFamilyProperties));
        }

        #endregion

        [XmlIgnore]
        public string TitleString
        {
            get
            {
                // A null or empty title falls back to the default name. For example, Title ""
                // shows "My Family".
                if (string.IsNullOrEmpty(this.Title))
                    return "My Family";
                else
                    return this.Title;
            }
        }


    }

    public class FamilyPropertiesContentChangedEventArgs : EventArgs
    {
        public FamilyProperties NewFamilyProperties { get; private set; }

        public FamilyPropertiesContentChangedEventArgs(FamilyProperties newFamilyProperties)
        {
            this.NewFamilyProperties = newFamilyProperties;
        }
    }
}

/*
 * Holds an observable list of Name objects and picks out the one flagged as primary. Only Names is
 * written by XML serialization, while PrimaryName and HasItems are computed from the list. Index
 * always reports 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class NameCollection : NotifyPropertyChangedBase
    {
        private ObservableCollection<Name> _names;

        public NameCollection()
        {
            _names = new ObservableCollection<Name>();
        }

        public ObservableCollection<Name> Names
        {
            get
            {
                return this._names;
            }
            set
            {
                if (this._names != value)
                {
                    this._names = value;
                    this.OnPropertyChanged("Names");
                }
            }
        }

        [XmlIgnore]
        public Name PrimaryName
        {
            get
            {
                Name result;
                // Reading this property can change data. When no name is flagged, the first one is
                // marked primary, so later reads find it through this filter instead.
                IEnumerable<Name> primaryNames = this.Names.Where((Name name) => name.IsPrimary);
                if (primaryNames.Count() > 0)
                {
                    result = primaryNames.First();
                }
                else if (this._names.Count() > 0)
                {
                    this._names[0].IsPrimary = true;
                    result = this._names[0];
                }
                else
                {
                    // With an empty list, a fresh Name is returned that is not added to the list.
                    result = new Name();
                }
                return result;
            }
        }

        [XmlIgnore]
        public bool HasItems
        {
            get
            {
                return this._names.Count > 0;
            }
        }

        public int Index
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Raises change notifications named Current and TextSummary for bound listeners.
        /// </summary>
        private void Update()
        {
            this.OnPropertyChanged("Current");
            this.OnPropertyChanged("TextSummary");
        }
    }
}

/*
 * Holds an observable list of Address objects and a selected position into it. Adding or deleting
 * an address moves that position and raises change notifications, including one for HasItems,
 * which is computed from the list and has no setter of its own. Addresses and Index are written by
 * XML serialization, while HasItems, TextSummary and Current are computed from them and skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable]
    public sealed class AddressCollection : NotifyPropertyChangedBase
    {
        private ObservableCollection<Address> _addresses;

        /// <summary>
        /// Position of the selected address. AddAddress points it at the new item, and
        /// DeleteAddress points it at the item before the removed one.
        /// </summary>
        private int _index;

        public AddressCollection()
        {
            this._addresses = new ObservableCollection<Address>();
        }

        public ObservableCollection<Address> Addresses
        {
            get
            {
                return this._addresses;
            }
            set
            {
                if (this._addresses != value)
                {
                    this._addresses = value;
                    this.OnPropertyChanged("Addresses");
                }
            }
        }

        [XmlIgnore]
        public bool HasItems
        {
            get
            {
                return this._addresses.Count > 0;
            }
        }

        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                this.OnPropertyChanged("Index");
            }
        }

        [XmlIgnore]
        public string TextSummary
        {
            get
            {
                string text = string.Empty;
                int number = 1;
                foreach (Address address in Addresses)
                {
                    if (address != null && !string.IsNullOrWhiteSpace(address.TextSummary))
                    {
                        // The check uses the full count, null entries included, so only a list of
                        // exactly one item returns its summary bare, without a numbered prefix.
                        if (Addresses.Count == 1)
                        {
                            return address.TextSummary;
                        }
                        // Number counts only addresses that have a summary, so items A, blank and
                        // C give "Address 1: A" followed directly by "Address 2: C".
                        text += string.Format("Address {0}: {1}", number, address.TextSummary);
                        number++;
                    }
                }
                return text;
            }
        }


        [XmlIgnore]
        public string Current
        {
            get
            {
                string result;
                if (Addresses.Count > 0)
                {
                    // Reads the item at Index, so Index must lie inside the list whenever it has
                    // items.
                    result = Addresses[Index].TextSummary;
                }
                else
                {
                    result = string.Empty;
                }
                return result;
            }
        }

        public void DeleteAddress(Address address)
        {
            // The position is taken before removal so the selection can move to the preceding
            // item. Deleting index 2 of 5 selects index 1, and deleting index 0 keeps 0.
            int index = this._addresses.IndexOf(address);
            this.Addresses.Remove(address);
            if (index == 0)
            {
                this.Index = 0;
            }
            else
            {
                this.Index = index - 1;
            }
            this.OnPropertyChanged("HasItems");
        }

        public void AddAddress(Address address)
        {
            if (address != null)
            {
                this.Addresses.Add(address);
                // Selects the newly added address, normally the last one in the list.
                this.Index = this.Addresses.IndexOf(address);
                this.OnPropertyChanged("HasItems");
            }
        }
    }
}

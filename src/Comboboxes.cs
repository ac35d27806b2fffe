namespace Telvozo.MyFamilyTree
{
    #region Using directives

    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// Declares the Comboboxes class.
    /// </summary>
    internal class Comboboxes : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Private member declarations.
        /// </summary>
        private static Comboboxes _instance;
        /// <summary>
        /// The backing field is static, so every instance shares one value. Setting it through any
        /// instance raises the change only on that instance.
        /// </summary>
        private static Descriptors _descriptors;

        /// <summary>
        /// Public property declarations and initializations.
        /// </summary>
        public static Comboboxes Instance { get { return _instance ?? (_instance = new Comboboxes()); } }

        /// <summary>
        /// Setting this always raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
        public Descriptors Descriptors
        {
            get { return _descriptors; }
            set
            {
                _descriptors = value;
                OnPropertyChanged("Descriptors");
            }
        }
    }
}

/*
 * Holds a date/time pattern name and produces its display text for the current UI language.
 * LocalizedValue returns the localized default-option label unchanged, and otherwise rewrites
 * pattern tokens into localized day, month and year words. The constructor runs the static runtime
 * setup before the per-instance setup.
 */
namespace Telvozo.MyFamilyTree
{
    using System.Windows;
    using System.Windows.Controls;
    using System;
    using Telvozo.MyFamilyTreeLocalization.Properties;
    using System.Globalization;
    using Microsoft.Win32;
    using ef1Bjw6JxXAGX04dxe;
    
    public partial class DateTimePattern
    {
        
        /// <summary>
        /// The raw pattern text that LocalizedValue rewrites; a null value reaches the first
        /// Replace call and throws.
        /// </summary>
        public string Name { get; set; }
        
        public string LocalizedValue
        {
            get
            {
                // Ordinal string equality with the localized default label, which needs no token
                // rewriting.
                if (this.Name == Telvozo.MyFamilyTreeLocalization.Properties.Resources.OptionsDialog_Default)
                {
                    return this.Name;
                }
                string localizedString = this.Name;
                // Each Replace works on the previous result, so words inserted earlier are
                // searched by later steps; the upper-case forms use the current culture's casing
                // rules.
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78070), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Day.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78076), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Day);
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78082), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Month.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78088), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Month);
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78094), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Year.ToUpper(System.Globalization.CultureInfo.CurrentCulture));
                localizedString = localizedString.Replace(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(78100), Telvozo.MyFamilyTreeLocalization.Properties.Resources.Year);
                return localizedString;
            }
        }
        
        /// <summary>
        /// The static setup runs first, then the instance setup receives this object.
        /// </summary>
        public DateTimePattern()
        {
            InitializeRuntime();
            InitializeInstance(this);
        }
        
        static void InitializeRuntime()
        {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.kwt();
        }
    }
}

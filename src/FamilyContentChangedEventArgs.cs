using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.FamilyShowLib;
using Microsoft.Win32;
using System.Xml.Serialization;
using WPFMessageBox;
using Telvozo.MyFamilyTreeLocalization;
using System.Windows.Threading;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Used to pass around the family in a custom event.
    /// </summary>
    public sealed class FamilyContentChangedEventArgs : EventArgs
    {
        #region Properties and Constructors

        /// <summary>
        /// Gets the new family.
        /// </summary>
        public Family NewFamily { get; private set; }

        /// <summary>
        /// Creates a new instance of the event arguments.
        /// </summary>
        /// <param name="newFamily">The new family to set.</param>
        public FamilyContentChangedEventArgs(Family newFamily)
        {
            // Set only here; the private setter keeps handlers from replacing the family. A null
            // family is passed on unchecked.
            NewFamily = newFamily;
        }
        #endregion
    }
}

#region File Header
//////////////////////////////////////////////////////////////////////////////////////////////////
//
// File:    ThemeChangedEventArgs.cs
// Date:    03-Jul-2010
// Purpose: Provides data for the ThemeChangedEventHandler
//
//////////////////////////////////////////////////////////////////////////////////////////////////
#endregion File Header

using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Event data that hands the name of the newly chosen theme to whoever handles the change.
    /// </summary>
    class ThemeChangedEventArgs : EventArgs
    {
        #region Public Fields (i.e. full properties)
        
        /// <summary>
        /// The setter is private, so only the constructor assigns it and the value cannot change
        /// after construction.
        /// </summary>
        public string NewTheme { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        #endregion Public Fields
        
        #region Constructor
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThemeChangedEventArgs(string newTheme)
        {
            // The string is stored as passed, with no null or empty check, so handlers must cope
            // with either value.
            this.NewTheme = newTheme;
        } //ThemeChangedEventArgs
        #endregion Constructor
    } //ThemeChangedEventArgs
}

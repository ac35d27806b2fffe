/*
 * Holds Photo items in an observable, serializable collection. Its only constructor first makes a
 * static initialization call and then passes the new instance to dby. Two helpers return fixed
 * boolean values.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// An extension of the generic Collection.
    /// </summary>
    [Serializable]
    public sealed partial class PhotoCollection : ObservableCollection<Photo>
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhotoCollection()
        {
            // InitializeModule runs first, so its static call has already been made when the
            // instance reaches dby.
            InitializeModule();
            dby(this);
        }

        /// <summary>
        /// Because this is static and internal, it can be called without creating a collection, and
        /// each call repeats the call to kwt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeModule()
        {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.kwt();
        }

        /// <summary>
        /// Always yields true, and ReturnFalse below always yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReturnTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}

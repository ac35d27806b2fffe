using System;
using System.Linq;

namespace Telvozo
{
	namespace MyFamilyTree
	{
		/// <summary>
		/// Raised when the loaded family data has to be reloaded, and it carries the new collection
		/// so existing objects can be replaced.
		/// </summary>
		public class DataContentChangedEventArgs : EventArgs
		{
			/// <summary>
			/// These event args results from instances of a family gedcom file becoming invalid. 
			/// Usually, this happens when a file in the collection as changed, and a refresh is needed.
			/// The new family gedcom file is provided in case existing objects need to be replaced.
			/// </summary>
			/// <param name="newFamily">The updated family gedcom file</param>
			public DataContentChangedEventArgs(DataCollection newFamily)
				: base()
			{
				NewFamily = newFamily;
			}
			private DataCollection m_family;
			public DataCollection NewFamily
			{
				get { return m_family; }
				// The setter is private, so the family is fixed once the args are built.
				private set { m_family = value; }
			}
		}
	}
}

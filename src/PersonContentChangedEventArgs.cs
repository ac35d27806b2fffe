using System;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Information about what changed in the person model. 
	/// </summary>
	public sealed class PersonContentChangedEventArgs : EventArgs
	{
		Person _newPerson;


		/// <summary>
		/// NewPerson is set only here; the private setter keeps it fixed for the life of the args.
		/// </summary>
		public PersonContentChangedEventArgs(Person newPerson)
		{
			NewPerson = newPerson;
		}


		public Person NewPerson
		{
			get
			{
				return _newPerson;
			}
			private set
			{
				_newPerson = value;
			}
		}


	}
}

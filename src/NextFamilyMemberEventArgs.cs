/*
 * Event data carrying one family member value that handlers can read or replace.
 */
using System;

namespace Telvozo.MyFamilyTree
{
	public class NextFamilyMemberEventArgs : EventArgs
	{
		FamilyMemberComboBoxValue _familyMember;
		public FamilyMemberComboBoxValue FamilyMember
		{
			get { return _familyMember; }
			set { _familyMember = value; }
		}
	}
}

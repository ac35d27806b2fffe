using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// The genealogical sign of an event shown in front of its date: * for a birth (BIRT),
	/// &#8224; for a death (DEAT).
	/// </summary>
	public class EventIcon : TextBlock
	{
		private string _type;

		/// <summary>
		/// The GEDCOM tag of the event.
		/// </summary>
		public string Type
		{
			get { return _type; }
			set
			{
				_type = value;
				Text = value == "DEAT" ? "\u2020" : "*";
			}
		}
	}
}

using System.Collections.Generic;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// Gives GEDCOM record ids to keys (record ids of the family, or note texts) during an export.
	/// Ids are the prefix and a running number: I1, I2, ... The same key always gets the same id.
	/// </summary>
	internal class GedcomIdMap
	{
		readonly Dictionary<string, string> _ids = new Dictionary<string, string>();
		readonly string _prefix;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prefix">The letter that starts every id of this map.</param>
		public GedcomIdMap(string prefix)
		{
			_prefix = prefix;
		}

		/// <summary>
		/// Returns the GEDCOM id of the key, giving the next free id to a key seen for the first time.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public string Get(string id)
		{
			string gedcomId;
			if (!_ids.TryGetValue(id, out gedcomId))
			{
				gedcomId = _prefix + (_ids.Count + 1).ToString(CultureInfo.InvariantCulture);
				_ids.Add(id, gedcomId);
			}
			return gedcomId;
		}
	}
}

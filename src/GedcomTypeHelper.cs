/*
 * Maps raw GEDCOM field text onto the program's gender, name, date, privacy and quality values;
 * each method reads one string and falls back to a default when nothing matches.
 */
namespace Telvozo.MyFamilyTree {
	internal class GedcomTypeHelper {
		/// <summary>
		/// Only an ordinal case-insensitive match with the one comparison string gives Female; any
		/// other text, including null, gives Male.
		/// </summary>
		internal static Gender GetGender(string data) {
			if (string.Compare(data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41874), System.StringComparison.OrdinalIgnoreCase) == 0) {
				return Gender.Female;
			}
			return Gender.Male;
		}

		/// <summary>
		/// GEDCOM wraps the surname in slashes, so "John /Smith/" splits into given names "John"
		/// here and surname "Smith" in GetSurname.
		/// </summary>
		internal static string GetNames(string data) {
			string[] parts = data.Split(new char[]{'/'});
			if (parts.Length > 0) {
				return parts[0].Trim();
			}
			return string.Empty;
		}

		internal static string GetSurname(string data) {
			string[] parts = data.Split(new char[]{'/'});
			if (parts.Length > 1) {
				return parts[1].Trim();
			}
			return string.Empty;
		}

		internal static CustomDate GetDate(string data) {
			return GedcomDateHelper.GetDate(data);
		}

		/// <summary>
		/// The two checks are independent; text matching neither leaves the new Privacy at its
		/// defaults.
		/// </summary>
		internal static Privacy GetRestriction(string data) {
			Privacy privacy = new Privacy();
			if (string.Compare(data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41880), System.StringComparison.OrdinalIgnoreCase) == 0) {
				privacy.IsPrivate = true;
			}
			if (string.Compare(data, ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41898), System.StringComparison.OrdinalIgnoreCase) == 0) {
				privacy.IsReadOnly = true;
			}
			return privacy;
		}

		/// <summary>
		/// Each level accepts either of two strings, compared after upper-casing; anything
		/// unmatched gives Blank.
		/// </summary>
		internal static Quality GetQuality(string data) {
			string value = data.ToUpperInvariant();
			if (value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41914) || value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41938)) {
				return Quality.Weak;
			}
			if (value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41920) || value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41950)) {
				return Quality.Satisfactory;
			}
			if (value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41926) || value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41978)) {
				return Quality.Good;
			}
			if (value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41932) || value == ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41990)) {
				return Quality.Excellent;
			}
			return Quality.Blank;
		}
	}
}

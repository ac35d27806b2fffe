/*
 * Builds per-trait head counts over Data.Instance.People for display, each property grouping
 * people by one biological trait and pairing a localized label with the group size. Each read
 * returns a deferred query, so counts reflect People at the time the result is enumerated, not
 * when the property was read. All but gender drop the Unknown value before grouping.
 */
using System.Linq;
using System.Collections.Generic;
using Telvozo.MyFamilyTreeLocalization.Properties;
namespace Telvozo.MyFamilyTree {
    public class GeneticStatistics {
        internal static IEnumerable<NameCount> GenderDistribution {
            get {
                // Gender is not filtered, and any key other than Male gets the Female label.
                // Descending enum order means the numeric values of Gender decide which label
                // comes first.
                return Data.Instance.People.GroupBy(p => p.Biology.Gender).OrderByDescending(g => g.Key).Select(g => new NameCount {
                    Name = g.Key == Gender.Male ? Resources.Male : Resources.Female,
                    Count = g.Count()
                });
            }
        }
        internal static IEnumerable<NameCount> EyeColorDistribution {
            get {
                // Only the left eye colour is counted, so a person with two different eye colours
                // is counted once, under the left one.
                return Data.Instance.People.Where(p => p.Biology.LeftEyeColor != EyeColor.Unknown).GroupBy(p => p.Biology.LeftEyeColor).OrderByDescending(g => g.Key).Select(g => new NameCount {
                    Name = g.Key.LocalizedValue(),
                    Count = g.Count()
                });
            }
        }
        internal static IEnumerable<NameCount> HairColorDistribution {
            get {
                return Data.Instance.People.Where(p => p.Biology.HairColor != HairColor.Unknown).GroupBy(p => p.Biology.HairColor).OrderByDescending(g => g.Key).Select(g => new NameCount {
                    Name = g.Key.LocalizedValue(),
                    Count = g.Count()
                });
            }
        }
        internal static IEnumerable<NameCount> BloodGroupDistribution {
            get {
                return Data.Instance.People.Where(p => p.Biology.BloodGroup != BloodGroup.Unknown).GroupBy(p => p.Biology.BloodGroup).OrderByDescending(g => g.Key).Select(g => new NameCount {
                    Name = g.Key.LocalizedValue(),
                    Count = g.Count()
                });
            }
        }
        internal static IEnumerable<NameCount> HaplogroupYDistribution {
            get {
                // With no ordering step, groups appear in the order each haplogroup is first met
                // in People.
                return Data.Instance.People.Where(p => p.Biology.HaplogroupY != HaplogroupY.Unknown).GroupBy(p => p.Biology.HaplogroupY).Select(g => new NameCount {
                    Count = g.Count(),
                    Name = g.Key.LocalizedValue()
                });
            }
        }
        internal static IEnumerable<NameCount> HaplogroupMDistribution {
            get {
                return Data.Instance.People.Where(p => p.Biology.HaplogroupM != HaplogroupM.Unknown).GroupBy(p => p.Biology.HaplogroupM).Select(g => new NameCount {
                    Count = g.Count(),
                    Name = g.Key.LocalizedValue()
                });
            }
        }
    }
}

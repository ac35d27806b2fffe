using System.Collections.Generic;
using System.Linq;

namespace Telvozo.MyFamilyTree
{
    public class ListComparer : IEqualityComparer<List<Person>>
    {
        bool IEqualityComparer<List<Person>>.Equals(List<Person> x, List<Person> y)
        {
            // Equal counts plus no item of x missing from y; duplicates mean lists such as [a,a,b]
            // and [a,b,b] compare equal.
            if (x.Count == y.Count && !x.Except(y).Any())
            {
                return true;
            }

            return false;
        }

        int IEqualityComparer<List<Person>>.GetHashCode(List<Person> obj)
        {
            // Ids are sorted first, so lists in any order hash alike; an empty list hashes to zero.
            if (obj.Count == 0)
            {
                return 0;
            }
            string a = obj.OrderBy(p => p.Id).Select(p => p.Id).Aggregate((i, j) => i + j);
            return a.GetHashCode();
        }
    }
}

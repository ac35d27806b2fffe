/*
 * Integer point that writes itself as "(X;Y)" in invariant culture so that Parse can read the same
 * text back.
 */
using System;

namespace Telvozo.MyFamilyTree
{

    [Serializable]
    struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0};{1})", X, Y);
        }

        public static POINT Parse(string s)
        {
            // Splitting on ';' and both parentheses leaves only the numbers: "(3;-7)" gives 3 and
            // -7. Any non-numeric piece makes int.Parse throw, and any count other than two
            // returns (0;0).
            var al_n = Array.ConvertAll(s.Split(new[] { ';', '(', ')' }, StringSplitOptions.RemoveEmptyEntries), v => int.Parse(v, System.Globalization.CultureInfo.InvariantCulture));

            if (al_n.Length == 2)
            {
                return new POINT(al_n[0], al_n[1]);
            }
            else
            {
                return new POINT();
            }
        }
    }
}

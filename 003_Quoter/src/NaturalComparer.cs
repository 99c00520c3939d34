using System;
using System.Collections.Generic;
using System.Numerics;

namespace Quoter
{
    /// <summary>
    /// Compares strings the way people read them: runs of digits compare by their number, the rest
    /// ignoring case, so "Option 2" sorts before "Option 10". Null sorts first.
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            int ix = 0, iy = 0;
            while (ix < x.Length && iy < y.Length)
            {
                if (char.IsAsciiDigit(x[ix]) && char.IsAsciiDigit(y[iy]))
                {
                    int startX = ix, startY = iy;
                    while (ix < x.Length && char.IsAsciiDigit(x[ix])) ix++;
                    while (iy < y.Length && char.IsAsciiDigit(y[iy])) iy++;
                    int result = BigInteger.Parse(x.AsSpan(startX, ix - startX)).CompareTo(BigInteger.Parse(y.AsSpan(startY, iy - startY)));
                    if (result != 0) return result;
                }
                else
                {
                    int result = char.ToUpperInvariant(x[ix]).CompareTo(char.ToUpperInvariant(y[iy]));
                    if (result != 0) return result;
                    ix++;
                    iy++;
                }
            }
            // The shorter string sorts first when one is the start of the other; equal readings
            // fall back to an ordinal compare so the order is stable.
            int lengthResult = (x.Length - ix).CompareTo(y.Length - iy);
            return lengthResult != 0 ? lengthResult : string.CompareOrdinal(x, y);
        }
    }
}

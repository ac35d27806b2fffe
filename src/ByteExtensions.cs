/*
 * Tests one bit of a byte, with index 0 the most significant bit and 7 the least; an index outside
 * 0 to 7 throws ArgumentOutOfRangeException.
 */
using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	internal static class ByteExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetBit(this byte byt, int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException();

            int bitIndex;
            byte mask;

            if (index > 7)
                throw new ArgumentOutOfRangeException();

            // The index is flipped into a shift count, so GetBit(0x80, 0) is true and GetBit(0x01,
            // 7) is true.
            bitIndex = 7 - index;
            mask = 1;

            mask = (byte) (mask << bitIndex);
            byte revealedBit = (byte) (byt & mask);

            return revealedBit != 0;
        }
	}
}

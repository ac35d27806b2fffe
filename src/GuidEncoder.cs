/*
 * Converts a Guid to a 22-character Base64 string that swaps / and + for _ and - and drops the
 * padding, and decodes such a string back to the Guid.
 */
using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public static class GuidEncoder
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encode(string guidText)
        {
            Guid guid = new Guid(guidText);
            return Encode(guid);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encode(Guid value)
        {
            // A Guid's 16 bytes become 24 Base64 characters, the last two always ==, so the first
            // 22 hold all the data.
            string encoded = Convert.ToBase64String(value.ToByteArray());
            encoded = encoded.Replace("/", "_");
            encoded = encoded.Replace("+", "-");
            // return without ==
            return encoded.Substring(0, 22);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid Decode(string encoded)
        {
            encoded = encoded.Replace("_", "/");
            encoded = encoded.Replace("-", "+");
            // The two padding characters cut by Encode are put back, so only a 22-character string
            // yields the 16 bytes a Guid needs.
            byte[] buffer = Convert.FromBase64String(encoded + "==");
            return new Guid(buffer);
        }
	}
}

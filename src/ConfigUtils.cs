using System;
using System.Numerics;
using raksha;
using UnityEngine;

public static class ConfigUtils
{
	// A natural sort
	// http://stackoverflow.com/questions/5093791/how-to-sort-strings-in-natural-order-assuming-that-they-are-numbers-mostly
	public static int NaturalSortCompare(string aStr, string bStr)
	{
		int index1 = 0;
		int index2 = 0;
		int val = 0;
		char[] aIn = aStr.ToCharArray();
		char[] bIn = bStr.ToCharArray();
		while(val == 0 &&
				index1 < aIn.Length &&
				index2 < bIn.Length)
		{

			// if both chars at the index are numbers then find the last index where this holds true
			// This way we get the length of the number
			if(Char.IsDigit(aIn[index1]) && Char.IsDigit(bIn[index2]))
			{
				// Scans from index1 to the first non-digit to find the end of the number; -1 means
				// the digits run to the end.
				int firstIndex1 = Array.FindIndex(aIn, index1, c => !Char.IsDigit(c));
				if(firstIndex1 == -1)
				{
					firstIndex1 = aIn.Length;
				}
				int firstIndex2 = Array.FindIndex(bIn, index2, c => !Char.IsDigit(c));
				if(firstIndex2 == -1)
				{
					firstIndex2 = bIn.Length;
				}

				// shove those values into variables and convert them to a BigInteger, so a digit run of any length fits
				val = (
					BigInteger.Parse(aStr.Substring(index1, firstIndex1 - index1)) - BigInteger.Parse(bStr.Substring(index2, firstIndex2 - index2))
				).Sign;

				// move our index
				index1 = firstIndex1;
				index2 = firstIndex2;
			}
			else
			{
				// Compares case-insensitively by character code difference, so val may be any sign
				// and size, not just -1, 0 or 1.
				val = Char.ToLower(aIn[index1++]) - Char.ToLower(bIn[index2++]);
			}
		}
		// we hit either the end of A's string or the B's string
		if(val == 0)
		{
			// Check if A has anything left
			if(index1 < aIn.Length)
			{
				// A has something extra
				val = 1;
			}
			// Check if B has anything left
			if(index2 < bIn.Length)
			{
				// B has somehting extra
				val = -1;
			}
		}
		return val;
	}

}

/*
 * Compares two arrays element by element with CompareTo. It returns false when the lengths differ
 * or at the first unequal pair, and two empty arrays compare equal.
 */
using System;

namespace ElveRo.CALLAREL.NorviLix
{
    public class ArrayUtils
    {
        public static bool CompareArrays<T>(T[] iArr1, T[] iArr2) where T : IComparable
        {
            if (iArr1.Length != iArr2.Length)
            {
                return false;
            }
            for (int i=0;i< iArr1.Length; i++)
            {
                if (iArr1[i].CompareTo(iArr2[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

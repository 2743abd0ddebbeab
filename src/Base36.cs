/*
 * Converts non-negative longs to and from base-36 text that uses the digits 0-9 followed by the
 * letters A-Z. Encode builds the digits least significant first, and Decode reverses the text
 * before it weights each character by a power of 36.
 */
using System;
using System.Collections.Generic;

public static class Base36
{
    private const string charList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Negative values are rejected before the loop, because a negative remainder cannot index the
    /// digit table.
    /// </summary>
    public static string Encode(long input) {
        if (input < 0) throw new ArgumentOutOfRangeException("input", input, "input cannot be negative");

        char[] clistarr = charList.ToCharArray();
        // The remainders come out least significant first, and the stack gives them back in
        // reverse. For example, 71 pushes 'Z' (71 % 36 = 35) and then '1' (71 / 36 = 1), and this
        // yields "1Z".
        var result = new Stack<char>();
        while (input != 0) {
            result.Push(clistarr[input % 36]);
            input /= 36;
        }
        return new string(result.ToArray());
    }

    public static long Decode(string input) {
        // Upper-casing lets lowercase letters decode. After the reversal, position 0 holds the
        // least significant digit, so "1Z" becomes "Z1" and sums to 35·1 + 1·36 = 71.
        var reversed = ReverseXor(input.ToUpper());
        long result = 0;

        int pos = 0;
        foreach (char c in reversed)
        {
            result += charList.IndexOf(c) * (long)Math.Pow(36, pos);
            pos++;
        }
        return result;
    }

    private static string ReverseXor(string s) {
        if (s == null) return null;

        char[] charArray = s.ToCharArray();
        // Swaps characters from both ends with three XORs until the indices meet. The middle
        // character of an odd-length string stays in place.
        for (int i = s.Length - 1, j = 0; j < i; j++, i-- ) {
            charArray[j] ^= charArray[i];
            charArray[i] ^= charArray[j];
            charArray[j] ^= charArray[i];
        }
        return new string(charArray);
    }
}

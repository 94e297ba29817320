/*
 * Implements two Playfair variants over a 5×5 square made of the keyword followed by the alphabet
 * without J. The classic variant keeps only letters and folds J into I. It pads doubled or odd
 * letters with X (Q after an X) and emits uppercase digraphs separated by spaces; decrypting can
 * drop those fillers again. The reversible variant pairs only the letters other than J and leaves
 * everything else and the letter case where it was, so decrypting gives back the original text.
 * Every cipher step goes through Pair, which shifts by +1 to encrypt and -1 to decrypt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CipherStudio.Core;

public static class PlayfairCipher
{
    public static string EncryptClassic(string text, string keyword)
    {
        var square = BuildSquare(keyword);
        var letters = Letters(text);
        var pairs = new StringBuilder();
        // Example: BALLOON gives the pairs BA, LX, LO, ON. The second L is not paired with the
        // first, since a pair of equal letters has no Playfair rule, and a lone last letter gets
        // the filler too.
        for (var i = 0; i < letters.Count;)
        {
            var a = letters[i];
            var filler = a == 'X' ? 'Q' : 'X'; // XX cannot be split by another X
            var takeNext = i + 1 < letters.Count && letters[i + 1] != a;
            var b = takeNext ? letters[i + 1] : filler;
            i += takeNext ? 2 : 1;
            var (c, d) = Pair(square, a, b, 1);
            if (pairs.Length > 0) pairs.Append(' ');
            pairs.Append(c).Append(d);
        }
        return pairs.ToString();
    }

    public static string DecryptClassic(string text, string keyword, bool removeFillers)
    {
        var square = BuildSquare(keyword);
        var letters = Letters(text);
        if (letters.Count % 2 != 0)
            throw new FormatException("Playfair ciphertext needs an even number of letters.");
        var plain = new char[letters.Count];
        for (var i = 0; i < letters.Count; i += 2)
            (plain[i], plain[i + 1]) = Pair(square, letters[i], letters[i + 1], -1);
        if (!removeFillers) return new string(plain);

        var result = new StringBuilder();
        for (var i = 0; i < plain.Length; i++)
        {
            // A filler candidate is a pair's second letter that matches the filler EncryptClassic
            // would pick after the first letter. It is dropped only at the very end, or between
            // two equal letters. With AXEX, the X at index 1 stays because E differs from A, and
            // the last X is dropped, giving AXE.
            var isFiller = i % 2 == 1 && plain[i] == (plain[i - 1] == 'X' ? 'Q' : 'X');
            if (isFiller && (i == plain.Length - 1 || plain[i + 1] == plain[i - 1])) continue;
            result.Append(plain[i]);
        }
        return result.ToString();
    }

    public static string EncryptReversible(string text, string keyword) => Reversible(text, keyword, 1);

    public static string DecryptReversible(string text, string keyword) => Reversible(text, keyword, -1);

    // Letters other than J are enciphered in pairs; everything else stays in place.
    private static string Reversible(string text, string keyword, int dir)
    {
        var square = BuildSquare(keyword);
        var output = text.ToCharArray();
        var positions = Enumerable.Range(0, text.Length)
            .Where(i => char.IsAsciiLetter(text[i]) && char.ToUpperInvariant(text[i]) != 'J').ToList();
        for (var k = 0; k < positions.Count; k += 2)
        {
            // With an odd count of enciphered letters, the last one is alone and moves diagonally
            // by itself.
            var single = k + 1 == positions.Count;
            var a = char.ToUpperInvariant(text[positions[k]]);
            var b = single ? a : char.ToUpperInvariant(text[positions[k + 1]]);
            // A doubled or lone letter moves diagonally, which keeps the mapping bijective.
            var (c, d) = a == b ? (Diagonal(square, a, dir), Diagonal(square, a, dir)) : Pair(square, a, b, dir);
            Put(output, positions[k], c);
            if (!single) Put(output, positions[k + 1], d);
        }
        return new string(output);
    }

    /// <summary>
    /// Restores the case of the character that stood at that position; letters taken from the
    /// square are always uppercase.
    /// </summary>
    private static void Put(char[] output, int index, char upper) =>
        output[index] = char.IsAsciiLetterLower(output[index]) ? char.ToLowerInvariant(upper) : upper;

    private static char Diagonal(string square, char a, int dir)
    {
        var p = square.IndexOf(a);
        // Steps one down and right to encrypt, or one up and left to decrypt, wrapping on both
        // axes. With dir = -1, index 0 (row 0, column 0) goes to row 4, column 4.
        return square[Wrap(p / 5 + dir) * 5 + Wrap(p % 5 + dir)];
    }

    private static (char, char) Pair(string square, char a, char b, int dir)
    {
        int pa = square.IndexOf(a), pb = square.IndexOf(b);
        int ra = pa / 5, ca = pa % 5, rb = pb / 5, cb = pb % 5;
        // Same row shifts the columns, same column shifts the rows, and otherwise each letter
        // takes the other's column. The rectangle swap is its own inverse, so dir only matters in
        // the first two cases.
        if (ra == rb) return (square[ra * 5 + Wrap(ca + dir)], square[rb * 5 + Wrap(cb + dir)]);
        if (ca == cb) return (square[Wrap(ra + dir) * 5 + ca], square[Wrap(rb + dir) * 5 + cb]);
        return (square[ra * 5 + cb], square[rb * 5 + ca]);
    }

    /// <summary>
    /// Adding 5 keeps a value of -1 non-negative, so Wrap(-1) is 4; the only inputs are -1 to 5.
    /// </summary>
    private static int Wrap(int x) => (x + 5) % 5;

    private static List<char> Letters(string text) =>
        text.Where(char.IsAsciiLetter).Select(c => c is 'j' or 'J' ? 'I' : char.ToUpperInvariant(c)).ToList();

    private static string BuildSquare(string keyword)
    {
        var key = Letters(keyword);
        if (key.Count == 0) throw new ArgumentException("The Playfair keyword needs at least one letter.");
        // Distinct keeps first occurrences, so the keyword's letters lead in their first order and
        // the result always has 25 letters. Keyword KEY gives KEYABCDFGHILMNOPQRSTUVWXZ.
        return new string(key.Concat("ABCDEFGHIKLMNOPQRSTUVWXYZ").Distinct().ToArray());
    }
}

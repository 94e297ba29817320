/*
 * Implements further text ciphers on top of a shared letter mapper. Caesar, Vigenère, Atbash and
 * Affine each map a letter's 0–25 index and keep its case, while other characters pass through.
 * Rail fence reorders characters by their zigzag rail, Bacon turns letters into five-character A/B
 * groups, and the AES methods wrap AesGcmPasswordCipher in UTF-8 and Base64.
 */
using System;
using System.Linq;
using System.Text;
using CipherStudio.Core.Ciphers;

namespace CipherStudio.Services;

public static class AdditionalCiphers
{
    public static string Caesar(string text, int shift)
    {
        // Brings any shift, negative ones included, into 0–25: a shift of -3 becomes 23, so the
        // same method also decrypts.
        var k = ((shift % 26) + 26) % 26;
        return MapLetters(text, x => (x + k) % 26);
    }

    public static string Vigenere(string text, string keyword, bool decrypt)
    {
        var key = keyword.Where(char.IsAsciiLetter).Select(c => char.ToUpperInvariant(c) - 'A').ToArray();
        if (key.Length == 0) throw new ArgumentException("The Vigenère keyword needs at least one letter.");
        var n = 0;
        // The counter advances only when MapLetters meets a letter, so spaces and punctuation use
        // up no keyword letters. Adding 26 keeps a decrypting value non-negative.
        return MapLetters(text, x => (x + 26 + (decrypt ? -1 : 1) * key[n++ % key.Length]) % 26);
    }

    public static string RailFenceEncrypt(string text, int rails) => !NeedsFence(text, rails) ? text
        : string.Concat(Enumerable.Range(0, text.Length).OrderBy(i => Rail(i, rails)).Select(i => text[i]));

    public static string RailFenceDecrypt(string text, int rails)
    {
        if (!NeedsFence(text, rails)) return text;
        var plain = new char[text.Length];
        var k = 0;
        // Sorting the indices the same way lists the original positions in the order their
        // characters appear in the ciphertext, so each ciphertext character goes back to its own
        // position.
        foreach (var i in Enumerable.Range(0, text.Length).OrderBy(i => Rail(i, rails))) plain[i] = text[k++];
        return new string(plain);
    }

    public static string Atbash(string text) => MapLetters(text, x => 25 - x);

    public static string Affine(string text, int a, int b, bool decrypt)
    {
        a = ((a % 26) + 26) % 26;
        b = ((b % 26) + 26) % 26;
        // Searches for the inverse of a mod 26; FirstOrDefault yields 0 when there is none. For a
        // = 5 it finds 21, since 5 × 21 = 105 = 4 × 26 + 1.
        var inverse = Enumerable.Range(1, 25).FirstOrDefault(i => a * i % 26 == 1);
        if (inverse == 0)
            throw new ArgumentException("Affine key A must be coprime with 26: use 1, 3, 5, 7, 9, 11, 15, 17, 19, 21, 23 or 25.");
        // x - b + 26 stays positive because x and b are both already reduced to 0–25.
        return MapLetters(text, x => decrypt ? inverse * (x - b + 26) % 26 : (a * x + b) % 26);
    }

    public static string BaconEncrypt(string text)
    {
        var output = new StringBuilder();
        foreach (var c in text)
        {
            if (!char.IsAsciiLetter(c)) { output.Append(c); continue; }
            var value = char.ToUpperInvariant(c) - 'A';
            var (zero, one) = char.IsAsciiLetterUpper(c) ? ('A', 'B') : ('a', 'b');
            // Writes the index as five bits, most significant first, with A for 0 and B for 1, in
            // the letter's own case: C (2) becomes AAABA, c becomes aaaba. Every letter gets
            // encoded, so the output holds no loose letters that decrypting could misread.
            for (var bit = 4; bit >= 0; bit--) output.Append((value >> bit & 1) == 0 ? zero : one);
        }
        return output.ToString();
    }

    public static string BaconDecrypt(string text)
    {
        var output = new StringBuilder();
        var group = new StringBuilder();
        foreach (var c in text)
        {
            // Only A and B, in either case, form groups; other characters pass through, but only
            // between complete groups.
            if (c is not ('A' or 'B' or 'a' or 'b'))
            {
                if (group.Length > 0)
                    throw new FormatException($"The Bacon group '{group}' is cut off by '{c}': a letter needs five A/B in a row.");
                output.Append(c);
                continue;
            }
            group.Append(c);
            if (group.Length < 5) continue;
            // Reads the five characters as binary with B as 1: ABBAB is 01101, or 13, which is N.
            // The first character's case sets the output case.
            var value = group.ToString().Aggregate(0, (v, g) => v * 2 + (g is 'B' or 'b' ? 1 : 0));
            if (value > 25) throw new FormatException($"'{group}' is not a Bacon letter (only A to Z are used).");
            output.Append((char)((char.IsAsciiLetterUpper(group[0]) ? 'A' : 'a') + value));
            group.Clear();
        }
        if (group.Length > 0)
            throw new FormatException($"The last Bacon group '{group}' has fewer than five A/B characters.");
        return output.ToString();
    }

    public static string AesEncrypt(string text, string password) =>
        Convert.ToBase64String(AesGcmPasswordCipher.Encrypt(Encoding.UTF8.GetBytes(text), password));

    public static string AesDecrypt(string text, string password)
    {
        byte[] data;
        // Surrounding whitespace is trimmed first. A Base64 error is reported in this cipher's own
        // words, while decryption errors come through unchanged from AesGcmPasswordCipher.
        try { data = Convert.FromBase64String(text.Trim()); }
        catch (FormatException) { throw new FormatException("This is not AES-256-GCM Base64 text."); }
        return Encoding.UTF8.GetString(AesGcmPasswordCipher.Decrypt(data, password));
    }

    private static bool NeedsFence(string text, int rails) =>
        rails < 2 ? throw new ArgumentException("Use at least 2 rails.") : rails < text.Length;

    private static int Rail(int i, int rails)
    {
        var cycle = 2 * (rails - 1);
        var p = i % cycle;
        // Positions run down the rails and back up with a period of 2 × (rails - 1). The top and
        // bottom rails are visited once per period, the others twice.
        return p < rails ? p : cycle - p;
    }

    // Maps each ASCII letter by its 0–25 index, keeping case; other characters pass through.
    private static string MapLetters(string text, Func<int, int> map) =>
        string.Concat(text.Select(c => char.IsAsciiLetter(c)
            ? (char)((char.IsAsciiLetterUpper(c) ? 'A' : 'a') + map(char.ToUpperInvariant(c) - 'A'))
            : c));
}

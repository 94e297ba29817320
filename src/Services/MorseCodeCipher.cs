/*
 * Converts between text and Morse in two modes that share one table and its inverse. Standard mode
 * encodes whitespace-separated words, with letters split by spaces and words by " / ". It decodes
 * to uppercase with single spaces, so case and spacing are not kept. Reversible mode turns every
 * character into tokens, marking capitals and escaping characters without a code by their hex
 * value, so decoding gives back the exact text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CipherStudio.Services;

public static class MorseCodeCipher
{
    // Reversible-mode markers; neither is a code in the table below.
    private const string CapitalMarker = "......";
    private const string EscapeMarker = "--..--..";

    private static readonly Dictionary<char, string> Codes = new()
    {
        ['A'] = ".-", ['B'] = "-...", ['C'] = "-.-.", ['D'] = "-..", ['E'] = ".", ['F'] = "..-.",
        ['G'] = "--.", ['H'] = "....", ['I'] = "..", ['J'] = ".---", ['K'] = "-.-", ['L'] = ".-..",
        ['M'] = "--", ['N'] = "-.", ['O'] = "---", ['P'] = ".--.", ['Q'] = "--.-", ['R'] = ".-.",
        ['S'] = "...", ['T'] = "-", ['U'] = "..-", ['V'] = "...-", ['W'] = ".--", ['X'] = "-..-",
        ['Y'] = "-.--", ['Z'] = "--..",
        ['0'] = "-----", ['1'] = ".----", ['2'] = "..---", ['3'] = "...--", ['4'] = "....-",
        ['5'] = ".....", ['6'] = "-....", ['7'] = "--...", ['8'] = "---..", ['9'] = "----.",
        ['.'] = ".-.-.-", [','] = "--..--", ['?'] = "..--..", ['\''] = ".----.", ['!'] = "-.-.--",
        ['/'] = "-..-.", ['('] = "-.--.", [')'] = "-.--.-", ['&'] = ".-...", [':'] = "---...",
        [';'] = "-.-.-.", ['='] = "-...-", ['+'] = ".-.-.", ['-'] = "-....-", ['_'] = "..--.-",
        ['"'] = ".-..-.", ['$'] = "...-..-", ['@'] = ".--.-.",
    };

    /// <summary>
    /// Inverse of Codes for decoding. ToDictionary throws if two characters share a code, so every
    /// code in the table must stay unique.
    /// </summary>
    private static readonly Dictionary<string, char> Chars = Codes.ToDictionary(p => p.Value, p => p.Key);

    public static string Encode(string text, bool reversible)
    {
        if (reversible) return EncodeReversible(text);
        // Works on runes, so a character outside the BMP is reported once rather than as two
        // halves. Any non-ASCII rune, or any ASCII character missing from the table, throws.
        // ToUpperInvariant lets lowercase letters use the uppercase entries.
        var words = text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Select(word =>
            string.Join(" ", word.EnumerateRunes().Select(r =>
                r.IsAscii && Codes.TryGetValue(char.ToUpperInvariant((char)r.Value), out var code)
                    ? code
                    : throw new ArgumentException($"'{r}' has no Morse code."))));
        // Example: "Hi t" becomes ".... .. / -".
        return string.Join(" / ", words);
    }

    public static string Decode(string morse, bool reversible)
    {
        var tokens = morse.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        if (reversible) return DecodeReversible(tokens);
        var words = new List<string> { "" };
        foreach (var token in tokens)
        {
            // Empty words are dropped below, so repeated, leading or trailing slashes add no extra
            // spaces.
            if (token == "/") words.Add("");
            else words[^1] += Lookup(token);
        }
        return string.Join(" ", words.Where(w => w.Length > 0));
    }

    private static string EncodeReversible(string text)
    {
        var tokens = new List<string>();
        foreach (var c in text)
        {
            // Only the space character becomes "/"; tabs and line breaks are escaped like any
            // other character without a code.
            if (c == ' ') tokens.Add("/");
            else if (char.IsAsciiLetterUpper(c)) tokens.AddRange([CapitalMarker, Codes[c]]);
            else if (char.IsAsciiLetterLower(c)) tokens.Add(Codes[char.ToUpperInvariant(c)]);
            else if (Codes.TryGetValue(c, out var code)) tokens.Add(code);
            else
            {
                // Any other UTF-16 unit: marker, its hex digits as Morse, marker.
                tokens.Add(EscapeMarker);
                // ToString("X") gives uppercase hex digits without padding, all of them table
                // keys. A newline (0x0A) becomes the marker, .- and the marker again; é (0xE9)
                // becomes . ----. between markers.
                tokens.AddRange(((int)c).ToString("X").Select(d => Codes[d]));
                tokens.Add(EscapeMarker);
            }
        }
        return string.Join(" ", tokens);
    }

    private static string DecodeReversible(string[] tokens)
    {
        var text = new StringBuilder();
        for (var i = 0; i < tokens.Length; i++)
        {
            var token = tokens[i];
            if (token == "/") text.Append(' ');
            else if (token == CapitalMarker)
            {
                // Takes the following token as well. A missing token or an unknown code yields
                // '\0', which the letter check refuses along with digits and symbols.
                var letter = i + 1 < tokens.Length ? Chars.GetValueOrDefault(tokens[++i]) : '\0';
                if (!char.IsAsciiLetter(letter))
                    throw new FormatException("A capital marker (......) must be followed by a letter code.");
                text.Append(letter);
            }
            else if (token == EscapeMarker)
            {
                // The first marker after this one closes the escape, and the hex digits are read
                // from the tokens in between.
                var end = Array.IndexOf(tokens, EscapeMarker, i + 1);
                if (end < 0) throw new FormatException("An escape marker (--..--..) is never closed.");
                var hex = string.Concat(tokens[(i + 1)..end].Select(Lookup));
                // Two adjacent markers give an empty hex string and are refused; at most 4 digits
                // fit one UTF-16 unit.
                if (hex.Length is < 1 or > 4 || !int.TryParse(hex, NumberStyles.HexNumber, null, out var unit))
                    throw new FormatException("An escaped character must be 1 to 4 hexadecimal digits.");
                text.Append((char)unit);
                // Jumps to the closing marker, which the loop's increment then steps past.
                i = end;
            }
            else
            {
                var c = Lookup(token);
                // Letters without a capital marker are lowercase in reversible text; digits and
                // symbols come back as they are.
                text.Append(char.IsAsciiLetter(c) ? char.ToLowerInvariant(c) : c);
            }
        }
        return text.ToString();
    }

    private static char Lookup(string code) =>
        Chars.TryGetValue(code, out var c) ? c : throw new FormatException($"'{code}' is not a Morse code.");
}

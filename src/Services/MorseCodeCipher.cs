using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #3: only the members the window calls.</summary>
public static class MorseCodeCipher
{
    public static string Encode(string text, bool reversible) => throw new NotImplementedException("MorseCodeCipher is filled by issue #3.");
    public static string Decode(string morse, bool reversible) => throw new NotImplementedException("MorseCodeCipher is filled by issue #3.");
}

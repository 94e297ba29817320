using System;

namespace CipherStudio.Core;

/// <summary>Placeholder until issue #3: only the members the window calls.</summary>
public static class PlayfairCipher
{
    public static string EncryptReversible(string text, string keyword) => throw new NotImplementedException("PlayfairCipher is filled by issue #3.");
    public static string DecryptReversible(string text, string keyword) => throw new NotImplementedException("PlayfairCipher is filled by issue #3.");
    public static string EncryptClassic(string text, string keyword) => throw new NotImplementedException("PlayfairCipher is filled by issue #3.");
    public static string DecryptClassic(string text, string keyword, bool removeFillers) => throw new NotImplementedException("PlayfairCipher is filled by issue #3.");
}

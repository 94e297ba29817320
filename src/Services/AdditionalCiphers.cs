using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #3: only the members the window calls.</summary>
public static class AdditionalCiphers
{
    public static string Caesar(string text, int shift) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string Vigenere(string text, string keyword, bool decrypt) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string RailFenceEncrypt(string text, int rails) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string RailFenceDecrypt(string text, int rails) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string Atbash(string text) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string Affine(string text, int a, int b, bool decrypt) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string BaconEncrypt(string text) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string BaconDecrypt(string text) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string AesEncrypt(string text, string password) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
    public static string AesDecrypt(string text, string password) => throw new NotImplementedException("AdditionalCiphers is filled by issue #3.");
}

using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #4: only the members the window calls.</summary>
public static class MorseAudioDecoder
{
    public static string DecodeWav(string path) => throw new NotImplementedException("MorseAudioDecoder is filled by issue #4.");
}

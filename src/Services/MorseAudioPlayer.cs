using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #4: only the members the window calls.</summary>
public static class MorseAudioPlayer
{
    public static bool IsPlaying => throw new NotImplementedException("MorseAudioPlayer is filled by issue #4.");
    public static void Stop() => throw new NotImplementedException("MorseAudioPlayer is filled by issue #4.");
    public static System.Threading.Tasks.Task PlayAsync(string morse) => throw new NotImplementedException("MorseAudioPlayer is filled by issue #4.");
    public static void ExportWav(string morse, string path) => throw new NotImplementedException("MorseAudioPlayer is filled by issue #4.");
}

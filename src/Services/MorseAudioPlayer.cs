/*
 * Renders Morse text as a 700 Hz, 16-bit mono WAV at 8000 Hz and plays it through an external
 * command-line player. The running player process is the only shared state: PlayAsync sets it,
 * Stop clears it and kills the process, and PlayAsync refuses to start while it is set. The
 * temporary WAV is deleted whenever PlayAsync finishes, whether the sound ended, was stopped or
 * failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CipherStudio.Services;

public static class MorseAudioPlayer
{
    /// <summary>
    /// A unit is 480 samples (60 ms) and the fade 40 samples (5 ms).
    /// </summary>
    private const int SampleRate = 8000, Unit = SampleRate * 60 / 1000, Fade = SampleRate / 200; // 60 ms dot, 5 ms fade
    private static Process? _player;

    public static bool IsPlaying => _player is not null;

    public static void Stop()
    {
        var player = _player;
        _player = null;
        // The field is cleared before the kill so PlayAsync can tell a stop apart from a player
        // that ended by itself.
        if (player is { HasExited: false }) player.Kill(entireProcessTree: true);
    }

    public static async Task PlayAsync(string morse)
    {
        if (IsPlaying) throw new InvalidOperationException("Morse audio is already playing.");
        // afplay on macOS and aplay elsewhere; -q keeps aplay from printing its status.
        string command = OperatingSystem.IsMacOS() ? "afplay" : "aplay";
        string path = Path.Combine(Path.GetTempPath(), $"cipherstudio-morse-{Guid.NewGuid():N}.wav");
        try
        {
            ExportWav(morse, path);
            var info = new ProcessStartInfo(command) { UseShellExecute = false };
            if (command == "aplay") info.ArgumentList.Add("-q");
            info.ArgumentList.Add(path);
            try { _player = Process.Start(info)!; }
            catch (Win32Exception) { throw new InvalidOperationException($"The audio player \"{command}\" could not be started. Make sure it is installed."); }
            using var player = _player;
            await player.WaitForExitAsync();
            // Stop() clears _player first, so only a player that failed by itself is reported.
            if (_player != player) return;
            _player = null;
            if (player.ExitCode != 0) throw new InvalidOperationException($"The audio player \"{command}\" could not play the sound.");
        }
        finally { File.Delete(path); }
    }

    public static void ExportWav(string morse, string path)
    {
        short[] samples = Render(morse);
        using var writer = new BinaryWriter(File.Create(path));
        writer.Write("RIFF"u8);
        // The RIFF size counts everything after its own field: 36 header bytes plus 2 bytes per
        // sample.
        writer.Write(36 + samples.Length * 2);
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        // BinaryWriter writes little-endian, so this int lays down format 1 and then 1 channel as
        // two 16-bit fields; the same holds for block align 2 and 16 bits below.
        writer.Write(0x0001_0001); // PCM, mono
        writer.Write(SampleRate);
        // Byte rate: 8000 samples per second at 2 bytes each.
        writer.Write(SampleRate * 2);
        writer.Write(0x0010_0002); // 2-byte frames, 16 bits
        writer.Write("data"u8);
        writer.Write(samples.Length * 2);
        foreach (short sample in samples) writer.Write(sample);
    }

    private static short[] Render(string morse)
    {
        if (!morse.Any(c => c is '.' or '-'))
            throw new InvalidOperationException("There is no Morse code to play. Encode some text first.");
        // A '\0' from FirstOrDefault means every character is a dot, dash, slash or whitespace.
        char bad = morse.FirstOrDefault(c => c is not ('.' or '-' or '/') && !char.IsWhiteSpace(c));
        if (bad != '\0')
            throw new ArgumentException($"\"{bad}\" is not Morse code. Only dots, dashes, spaces and \"/\" can be played.");

        var samples = new List<short>();
        void Silence(int units) => samples.AddRange(new short[units * Unit]);
        void Tone(int units)
        {
            for (int i = 0, n = units * Unit; i < n; i++)
            {
                // Ramps the amplitude up over the first 40 samples and down over the last 40, so
                // each tone starts and ends near zero.
                double fade = Math.Min(1.0, Math.Min(i, n - 1 - i) / (double)Fade);
                samples.Add((short)(16384 * fade * Math.Sin(2 * Math.PI * 700 * i / SampleRate))); // 700 Hz, half volume
            }
        }

        // Two units of silence lead and trail the sound.
        Silence(2);
        int gap = 0; // silence owed before the next letter: 3 units, or 7 after a word break
        // Spacing out the slashes makes each one its own token even when it touches a code, as in
        // ".-/-".
        foreach (string token in morse.Replace("/", " / ").Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
        {
            // A slash raises the owed gap to 7 only after a letter. A leading slash adds no
            // silence, and a trailing one adds none either, since no letter follows it.
            if (token == "/") { if (gap > 0) gap = 7; continue; }
            Silence(gap);
            for (int i = 0; i < token.Length; i++)
            {
                // One unit separates the elements of a letter; a dash lasts 3 units and a dot 1.
                if (i > 0) Silence(1);
                Tone(token[i] == '-' ? 3 : 1);
            }
            gap = 3;
        }
        Silence(2);
        return samples.ToArray();
    }
}

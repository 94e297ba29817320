/*
 * Tests Morse audio export and decoding. A WAV from MorseAudioPlayer.ExportWav must decode back to
 * the same code. A hand-built WAV with another format, speed, pitch and volume must decode too.
 * Input without code or without tone must be refused with set messages, and the play button must
 * switch to stop while audio plays.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using CipherStudio.Services;
using Xunit;

namespace CipherStudio.Tests;

public class MorseAudioTests
{
    /// <summary>
    /// One temporary folder, created once, holds every file these tests write.
    /// </summary>
    private static readonly string Work = Directory.CreateTempSubdirectory("cipherstudio-audio").FullName;

    [Fact]
    public void A_saved_wav_decodes_to_the_same_code()
    {
        var code = MorseCodeCipher.Encode("SOS at 10, bring 2 boats", false);
        var path = Path.Combine(Work, "sentence.wav");
        MorseAudioPlayer.ExportWav(code, path);
        Assert.Equal(code, MorseAudioDecoder.DecodeWav(path));
    }

    [Fact]
    public void A_recording_at_another_speed_pitch_and_volume_decodes()
    {
        // 8-bit stereo at 22050 Hz, a 35 ms dot, a 1000 Hz tone at a tenth of full volume.
        const int rate = 22050, unit = rate * 35 / 1000;
        // unit = 22050 * 35 / 1000 = 771 samples. A dot is 1 unit of tone and a dash 3, each
        // followed by 1 unit of silence, while a space or slash adds 2 units of silence. A letter
        // gap is therefore 1 + 2 = 3 units and the " / " word gap 1 + 6 = 7.
        var timeline = ".-. / -- ...".SelectMany(c => c switch
        {
            '.' => Tone(1).Concat(Silence(1)), '-' => Tone(3).Concat(Silence(1)), _ => Silence(2)
        }).ToArray();
        var path = Path.Combine(Work, "recording.wav");
        using (var wav = new BinaryWriter(File.Create(path)))
        {
            // The RIFF size is 36 plus the data length, and the data length is twice the timeline
            // because each sample is written once per channel. The fmt chunk then gives 16 bytes,
            // PCM format 1, 2 channels, the rate, rate * 2 bytes per second, 2-byte frames and 8
            // bits.
            wav.Write("RIFF"u8); wav.Write(36 + timeline.Length * 2); wav.Write("WAVEfmt "u8); wav.Write(16);
            wav.Write((short)1); wav.Write((short)2); wav.Write(rate); wav.Write(rate * 2); wav.Write((short)2); wav.Write((short)8);
            wav.Write("data"u8); wav.Write(timeline.Length * 2);
            // Writes the same level to the left and right channels.
            foreach (var level in timeline) wav.Write([level, level]);
        }

        Assert.Equal(".-. / -- ...", MorseAudioDecoder.DecodeWav(path));

        // 8-bit PCM samples are unsigned around 128; an amplitude of 12.8 is a tenth of 128,
        // giving values of about 115 to 140.
        static byte[] Tone(int units) => Enumerable.Range(0, units * unit).Select(i => (byte)(128 + 12.8 * Math.Sin(2 * Math.PI * 1000 * i / rate))).ToArray();
        static byte[] Silence(int units) => Enumerable.Repeat((byte)128, units * unit).ToArray();
    }

    [Fact]
    public void Text_without_code_and_files_without_tone_are_refused()
    {
        // "hello" holds no dots or dashes, so there is nothing to export.
        Assert.Throws<InvalidOperationException>(() => MorseAudioPlayer.ExportWav("hello", Path.Combine(Work, "none.wav")));
        var text = Path.Combine(Work, "notes.wav");
        File.WriteAllText(text, "not audio at all");
        Assert.Equal("This file is not a PCM WAV file.", Assert.Throws<FormatException>(() => MorseAudioDecoder.DecodeWav(text)).Message);
        var silent = Path.Combine(Work, "silent.wav");
        MorseAudioPlayer.ExportWav(".", silent);
        var bytes = File.ReadAllBytes(silent);
        // Clears every byte after the first 44, the size of a canonical PCM WAV header, so the
        // header stays and the sample data is wiped.
        Array.Clear(bytes, 44, bytes.Length - 44);
        File.WriteAllBytes(silent, bytes);
        Assert.Equal("No Morse tone was found in this audio file.", Assert.Throws<InvalidOperationException>(() => MorseAudioDecoder.DecodeWav(silent)).Message);
    }

    [AvaloniaFact]
    public void Play_turns_into_stop_while_the_audio_plays()
    {
        // The stand-in player of stubs/bin plays into nothing for the sound's own length.
        var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/bin"));
        // Puts stubs/bin ahead of the rest of PATH, using the Unix separator ':', so programs
        // there are found first.
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        var window = TestApp.OpenWindow();
        window.Get<ComboBox>("MethodPickerComboBox").SelectedIndex = 10;
        window.Type("MorseInputTextBox", "Hello world");
        window.Click("MorsePanel", "Encode");
        var button = window.Get<Button>("MorsePlayAudioButton");

        window.Click("MorsePlayAudioButton");
        // While audio plays, the caption reads Stop audio and IsPlaying is true; the second click
        // stops playback and restores both.
        Assert.Equal("Stop audio", button.Content);
        Assert.True(MorseAudioPlayer.IsPlaying);
        window.Click("MorsePlayAudioButton");
        Assert.Equal("Play Morse audio", button.Content);
        Assert.False(MorseAudioPlayer.IsPlaying);
    }
}

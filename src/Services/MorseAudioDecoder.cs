/*
 * Decodes Morse from a PCM WAV file into dots and dashes, with spaces between letters and " / "
 * between words. The samples are mixed to mono, reduced to an envelope of windows of about 5 ms,
 * and split into tone and silence runs at 45% of the peak level. The length of one Morse unit is
 * estimated from the runs themselves, so no fixed speed is assumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CipherStudio.Services;

public static class MorseAudioDecoder
{
    public static string DecodeWav(string path)
    {
        var (samples, rate) = ReadMono(File.ReadAllBytes(path));

        // Mean absolute level over ~5 ms windows, after removing any DC offset.
        int window = Math.Max(1, rate / 200);
        double dc = samples.Length == 0 ? 0 : samples.Average();
        // At 8000 Hz a window is 40 samples; trailing samples that do not fill a whole window are
        // dropped.
        var envelope = new double[samples.Length / window];
        for (int i = 0; i < envelope.Length * window; i++)
            envelope[i / window] += Math.Abs(samples[i] - dc) / window;
        double peak = envelope.DefaultIfEmpty().Max();
        // This also catches a file with no samples or fewer than one window, whose envelope is
        // empty and whose peak is 0.
        if (peak < 0.0005) throw new InvalidOperationException("No Morse tone was found in this audio file.");

        var runs = new List<(bool Tone, int Length)>();
        foreach (double level in envelope)
        {
            bool tone = level > peak * 0.45;
            if (runs.Count > 0 && runs[^1].Tone == tone) runs[^1] = (tone, runs[^1].Length + 1);
            else runs.Add((tone, 1));
        }
        // Leading and trailing silence are removed so they are not read as gaps. At least one tone
        // run is always left, because the peak window itself lies above the threshold.
        if (!runs[0].Tone) runs.RemoveAt(0);
        if (!runs[^1].Tone) runs.RemoveAt(runs.Count - 1);

        // One unit is the shortest group of tones, unless those are over twice the shortest
        // gap: then every tone is a dash and that gap is the unit.
        double unit = ShortestCluster(runs.Where(r => r.Tone));
        // With no gap left after trimming, the tone estimate stands.
        double gap = runs.Count > 1 ? ShortestCluster(runs.Where(r => !r.Tone)) : double.MaxValue;
        // With 60 ms units and 5 ms windows, tones of 12, 12 and 36 windows give a unit of 12. A
        // signal of only dashes, 36 windows each with 12-window gaps, first estimates 36, which is
        // over 24, so the gap's 12 is used instead.
        if (unit > 2 * gap) unit = gap;

        var morse = new StringBuilder();
        foreach (var (tone, length) in runs)
        {
            // Tones under 2 units are dots. Gaps of 2 up to 5 units end a letter, gaps of 5 or
            // more end a word, and shorter gaps between elements add nothing.
            double units = length / unit;
            if (tone) morse.Append(units < 2 ? '.' : '-');
            else if (units >= 5) morse.Append(" / ");
            else if (units >= 2) morse.Append(' ');
        }
        return morse.ToString();
    }

    private static double ShortestCluster(IEnumerable<(bool, int Length)> runs)
    {
        int shortest = runs.Min(r => r.Length);
        // Averages every run shorter than twice the shortest: runs of 10, 12, 14 and 36 windows
        // give 12.
        return runs.Where(r => r.Length < 2 * shortest).Average(r => r.Length);
    }

    // Returns the samples mixed down to one channel in -1..1, and the sample rate.
    private static (float[] Samples, int Rate) ReadMono(byte[] file)
    {
        var notPcm = new FormatException("This file is not a PCM WAV file.");
        if (file.Length < 12 || Encoding.ASCII.GetString(file, 0, 4) != "RIFF" || Encoding.ASCII.GetString(file, 8, 4) != "WAVE")
            throw notPcm;
        int channels = 0, rate = 0, bits = 0, dataStart = -1;
        long dataSize = 0, pos = 12;
        // Walks the RIFF chunks after the 12-byte header, skipping unknown chunks by their size
        // padded to an even length.
        while (pos + 8 <= file.Length)
        {
            string id = Encoding.ASCII.GetString(file, (int)pos, 4);
            long size = BitConverter.ToUInt32(file, (int)pos + 4);
            int start = (int)pos + 8;
            if (id == "fmt " && start + 16 <= file.Length)
            {
                // Format code 1 is uncompressed PCM; any other encoding is refused.
                if (BitConverter.ToUInt16(file, start) != 1) throw notPcm;
                channels = BitConverter.ToUInt16(file, start + 2);
                rate = BitConverter.ToInt32(file, start + 4);
                bits = BitConverter.ToUInt16(file, start + 14);
            }
            else if (id == "data")
                (dataStart, dataSize) = (start, Math.Min(size, file.Length - start)); // streamed files may overstate it
            pos = start + size + (size & 1);
        }
        if (channels < 1 || rate < 1 || dataStart < 0) throw notPcm;
        if (bits is not (8 or 16)) throw new FormatException("Only 8-bit and 16-bit PCM WAV files can be decoded.");

        int bytes = bits / 8;
        var samples = new float[dataSize / (bytes * channels)];
        // i runs over the interleaved values and i / channels is the frame. With 16-bit stereo
        // each frame is 4 bytes, and both channel values are halved and summed. 8-bit samples are
        // unsigned around 128, 16-bit ones are signed.
        for (int i = 0; i < samples.Length * channels; i++)
        {
            int at = dataStart + i * bytes;
            samples[i / channels] += (bits == 8 ? (file[at] - 128) / 128f : BitConverter.ToInt16(file, at) / 32768f) / channels;
        }
        return (samples, rate);
    }
}

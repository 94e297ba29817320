/*
 * Writes a USB key file and makes one-time recovery codes. CreateUsbKey puts 32 random bytes,
 * base64-encoded, into a JSON file in the given root folder, together with a label and a UTC
 * creation time. It refuses a folder that is missing or already holds the key file.
 * GenerateRecoveryCode draws 32 random characters from a restricted alphabet and stores nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace CipherStudio.Services;

/// <summary>
/// USB security key files and one-time recovery codes.
/// </summary>
public static class SecurityKeyService
{
    private const string KeyFileName = "CipherStudio.key";
    /// <summary>
    /// The 32 letters and digits leave out I, O, 0 and 1, so each character of a 32-character code
    /// carries 5 bits, 160 in all.
    /// </summary>
    private const string RecoveryAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public static UsbKeyDescriptor CreateUsbKey(string rootFolder, string label)
    {
        if (!Directory.Exists(rootFolder)) throw new DirectoryNotFoundException($"The folder '{rootFolder}' does not exist.");
        var path = Path.Combine(rootFolder, KeyFileName);
        // Refusing here keeps an existing key file's material from being overwritten.
        if (File.Exists(path)) throw new IOException("This drive already holds a Cipher Studio key file. Use another drive, or move the old key file away first.");
        var descriptor = new UsbKeyDescriptor
        {
            Label = string.IsNullOrWhiteSpace(label) ? "Cipher Studio USB key" : label.Trim(),
            CreatedAt = DateTimeOffset.UtcNow,
            KeyMaterial = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
        };
        // Default serializer options write compact JSON with PascalCase names, such as
        // "Label":"Travel key".
        File.WriteAllText(path, JsonSerializer.Serialize(descriptor));
        return descriptor;
    }

    /// <summary>Eight groups of four characters, e.g. "K7QM-2ZXP-…"; nothing is saved.</summary>
    public static string GenerateRecoveryCode() =>
        string.Join("-", RandomNumberGenerator.GetItems<char>(RecoveryAlphabet, 32).Chunk(4).Select(group => new string(group)));
}

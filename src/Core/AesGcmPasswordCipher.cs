/*
 * Seals bytes under a password into one self-describing blob and opens it again. The text ciphers
 * and the file safe both go through these two methods. Each Encrypt draws a fresh salt and nonce,
 * so the same input and password never give the same output twice. Decrypt reads the salt and
 * nonce back from the header instead of from any stored state.
 */
using System;
using System.Security.Cryptography;

namespace CipherStudio.Core.Ciphers;

/// <summary>
/// The one password-based AES-256-GCM routine: a PBKDF2-SHA256 key from a random salt, a random
/// nonce, and the tag checked on decrypt. Layout: "CSG1", salt (16), nonce (12), tag (16), ciphertext.
/// </summary>
public static class AesGcmPasswordCipher
{
    private static readonly byte[] Magic = "CSG1"u8.ToArray();
    private const int SaltSize = 16, NonceSize = 12, TagSize = 16, Iterations = 200_000;
    /// <summary>
    /// 4 magic bytes + 16 + 12 + 16 = 48, the offset where the ciphertext starts. GCM ciphertext is
    /// as long as the plaintext, so an empty input gives a 48-byte result.
    /// </summary>
    private const int HeaderSize = 4 + SaltSize + NonceSize + TagSize;

    public static byte[] Encrypt(byte[] plain, string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        var output = new byte[HeaderSize + plain.Length];
        Magic.CopyTo(output, 0);
        salt.CopyTo(output, 4);
        nonce.CopyTo(output, 4 + SaltSize);
        using var aes = new AesGcm(DeriveKey(password, salt), TagSize);
        // The tag goes into its slot in the header, after the nonce, rather than being appended.
        // That is why the output is sized to HeaderSize plus the plaintext length.
        aes.Encrypt(nonce, plain, output.AsSpan(HeaderSize), output.AsSpan(4 + SaltSize + NonceSize, TagSize));
        return output;
    }

    public static byte[] Decrypt(byte[] data, string password)
    {
        // Length and magic are checked before the key is derived, so foreign data is refused
        // without paying for 200,000 PBKDF2 rounds.
        if (data.Length < HeaderSize || !data.AsSpan(0, 4).SequenceEqual(Magic))
            throw new InvalidOperationException("This is not Cipher Studio encrypted data.");
        var plain = new byte[data.Length - HeaderSize];
        using var aes = new AesGcm(DeriveKey(password, data.AsSpan(4, SaltSize).ToArray()), TagSize);
        try
        {
            aes.Decrypt(data.AsSpan(4 + SaltSize, NonceSize), data.AsSpan(HeaderSize), data.AsSpan(4 + SaltSize + NonceSize, TagSize), plain);
        }
        catch (CryptographicException)
        {
            // A wrong password and altered bytes both show up as the same tag mismatch and cannot
            // be told apart, so one message covers both.
            throw new InvalidOperationException("The password is wrong, or the encrypted data was altered.");
        }
        return plain;
    }

    private static byte[] DeriveKey(string password, byte[] salt)
    {
        // A null or empty password is refused here, so Encrypt and Decrypt both reject it before
        // any cipher work.
        if (string.IsNullOrEmpty(password)) throw new ArgumentException("Enter a password first.");
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }
}

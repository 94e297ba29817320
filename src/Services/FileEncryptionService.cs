using System.IO;
using CipherStudio.Core.Ciphers;

namespace CipherStudio.Services;

/// <summary>
/// The file safe: a separate encrypted copy (.csfile) of any file, and its decrypted copy.
/// </summary>
public static class FileEncryptionService
{
    public static void Encrypt(string source, string destination, string password) =>
        File.WriteAllBytes(destination, AesGcmPasswordCipher.Encrypt(File.ReadAllBytes(source), password));

    // Decrypt throws before anything is written, so a refused file leaves no output behind.
    public static void Decrypt(string source, string destination, string password) =>
        File.WriteAllBytes(destination, AesGcmPasswordCipher.Decrypt(File.ReadAllBytes(source), password));
}

using System.IO;
using System.IO.Compression;
using CipherStudio.Core.Ciphers;

namespace CipherStudio.Services;

/// <summary>
/// Folder vaults: a folder tree, subfolders and empty files included, packed as a zip archive and
/// sealed into one .csvault file.
/// </summary>
public static class VaultService
{
    public static void Create(string folder, string vaultFile, string password)
    {
        using var archive = new MemoryStream();
        ZipFile.CreateFromDirectory(folder, archive);
        File.WriteAllBytes(vaultFile, AesGcmPasswordCipher.Encrypt(archive.ToArray(), password));
    }

    public static void Unlock(string vaultFile, string folder, string password)
    {
        using var archive = new MemoryStream(AesGcmPasswordCipher.Decrypt(File.ReadAllBytes(vaultFile), password));
        ZipFile.ExtractToDirectory(archive, folder);
    }
}

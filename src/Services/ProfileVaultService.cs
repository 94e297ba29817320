using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using CipherStudio.Core.Ciphers;

namespace CipherStudio.Services;

/// <summary>
/// Profile Vaults: one file per username in the application data folder, sealed with the master
/// password. The file name is a hash of the username, so the folder does not list who has a vault.
/// </summary>
public static class ProfileVaultService
{
    public static ProfileVault Create(string username, string masterPassword)
    {
        username = username.Trim();
        if (username.Length == 0) throw new ArgumentException("Enter a username.");
        if (masterPassword.Length < 8) throw new ArgumentException("Use a master password of at least 8 characters.");
        if (File.Exists(VaultPath(username))) throw new InvalidOperationException($"'{username}' already has a Profile Vault. Open it instead.");
        var vault = new ProfileVault { Username = username };
        Save(vault, masterPassword);
        return vault;
    }

    public static ProfileVault Open(string username, string masterPassword)
    {
        // An unknown username and a wrong password get the same message, so neither is revealed.
        const string refused = "The username or master password is incorrect.";
        var path = VaultPath(username.Trim());
        if (!File.Exists(path)) throw new InvalidOperationException(refused);
        try { return JsonSerializer.Deserialize<ProfileVault>(AesGcmPasswordCipher.Decrypt(File.ReadAllBytes(path), masterPassword))!; }
        catch (InvalidOperationException) { throw new InvalidOperationException(refused); }
    }

    public static void Save(ProfileVault vault, string masterPassword) =>
        File.WriteAllBytes(VaultPath(vault.Username), AesGcmPasswordCipher.Encrypt(JsonSerializer.SerializeToUtf8Bytes(vault), masterPassword));

    public static void ValidateItem(ProfileVaultItem item)
    {
        if (string.IsNullOrWhiteSpace(item.Title)) throw new ArgumentException("Give the entry a title.");
        if (string.IsNullOrEmpty(item.Secret)) throw new ArgumentException("Enter the password or secret to store.");
    }

    private static string VaultPath(string username) =>
        SettingsService.DataPath(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(username.ToLowerInvariant()))) + ".csprofile");
}

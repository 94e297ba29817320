/*
 * Keeps admin accounts as a JSON list in the data folder and checks sign-ins against salted PBKDF2
 * hashes. Every read goes back to the file. Every change reads the list, applies the edit and
 * writes the whole list back, so the first change also saves the built-in default account.
 * Usernames are matched trimmed and without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace CipherStudio.Services;

/// <summary>
/// Admin accounts in admin-accounts.json. Until that file is first saved, the store holds one
/// enabled account "admin" with the password "cipherstudio".
/// </summary>
public static class AdminAccountService
{
    private const string FileName = "admin-accounts.json";
    private const int Iterations = 100_000;
    // Hashed once: the window lists the accounts at start and after every change.
    private static readonly Lazy<AdminAccount> DefaultAccount = new(() => NewAccount("admin", "cipherstudio"));

    public static AdminAccount? Authenticate(string username, string password)
    {
        var account = Find(GetAccounts(), username);
        // An unknown or disabled account returns null before any hashing. Otherwise the password
        // is hashed with the stored salt and compared in fixed time.
        return account is { IsEnabled: true } && CryptographicOperations.FixedTimeEquals(Hash(password, Convert.FromBase64String(account.Salt)), Convert.FromBase64String(account.PasswordHash)) ? account : null;
    }

    public static List<AdminAccount> GetAccounts()
    {
        var path = SettingsService.DataPath(FileName);
        // Without the file, the list holds a copy of the lazily built default, so a caller that
        // edits it, as Change does, leaves the cached account untouched. Once the file exists it
        // alone counts: deleting every account saves an empty list, and the default does not come
        // back.
        return File.Exists(path) ? JsonSerializer.Deserialize<List<AdminAccount>>(File.ReadAllText(path))! : [DefaultAccount.Value with { }];
    }

    public static void CreateAccount(string username, string password)
    {
        var name = username.Trim();
        if (name.Length == 0) throw new ArgumentException("Enter a username.");
        if (password.Length < 8) throw new ArgumentException("Use a password of at least 8 characters.");
        Change(accounts =>
        {
            // The duplicate check ignores case, so Admin is refused while admin exists.
            if (Find(accounts, name) is not null) throw new InvalidOperationException($"An account named '{name}' already exists.");
            accounts.Add(NewAccount(name, password));
        });
    }

    public static void SetEnabled(string username, bool enabled) => Change(accounts => Require(accounts, username).IsEnabled = enabled);

    /// <summary>
    /// Require throws for an unknown name, so nothing is written when the account is missing.
    /// </summary>
    public static void DeleteAccount(string username) => Change(accounts => accounts.Remove(Require(accounts, username)));

    private static void Change(Action<List<AdminAccount>> change)
    {
        var accounts = GetAccounts();
        change(accounts);
        // Runs only after the edit succeeded; an edit that throws leaves the file as it was.
        File.WriteAllText(SettingsService.DataPath(FileName), JsonSerializer.Serialize(accounts));
    }

    private static AdminAccount? Find(List<AdminAccount> accounts, string username) =>
        accounts.FirstOrDefault(account => string.Equals(account.Username, username.Trim(), StringComparison.OrdinalIgnoreCase));

    private static AdminAccount Require(List<AdminAccount> accounts, string username) =>
        Find(accounts, username) ?? throw new InvalidOperationException("Admin account not found.");

    private static AdminAccount NewAccount(string username, string password)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        return new AdminAccount { Username = username, Salt = Convert.ToBase64String(salt), PasswordHash = Convert.ToBase64String(Hash(password, salt)), CreatedAt = DateTimeOffset.UtcNow };
    }

    /// <summary>
    /// 100,000 rounds of PBKDF2-SHA256 giving 32 bytes. NewAccount and Authenticate share this
    /// method, so stored hashes and sign-in checks always use the same settings.
    /// </summary>
    private static byte[] Hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
}

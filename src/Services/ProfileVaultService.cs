using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #7: only the members the window calls.</summary>
public static class ProfileVaultService
{
    public static ProfileVault Create(string username, string masterPassword) => throw new NotImplementedException("ProfileVaultService is filled by issue #7.");
    public static ProfileVault Open(string username, string masterPassword) => throw new NotImplementedException("ProfileVaultService is filled by issue #7.");
    public static void Save(ProfileVault vault, string masterPassword) => throw new NotImplementedException("ProfileVaultService is filled by issue #7.");
    public static void ValidateItem(ProfileVaultItem item) => throw new NotImplementedException("ProfileVaultService is filled by issue #7.");
}

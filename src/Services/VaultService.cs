using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #5: only the members the window calls.</summary>
public static class VaultService
{
    public static void Create(string folder, string vaultFile, string password) => throw new NotImplementedException("VaultService is filled by issue #5.");
    public static void Unlock(string vaultFile, string folder, string password) => throw new NotImplementedException("VaultService is filled by issue #5.");
}

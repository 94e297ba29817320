using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #7: only the members the window calls.</summary>
public static class PasswordCsvImportService
{
    public static System.Collections.Generic.List<ProfileVaultItem> Read(string path) => throw new NotImplementedException("PasswordCsvImportService is filled by issue #7.");
}

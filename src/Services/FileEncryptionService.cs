using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #5: only the members the window calls.</summary>
public static class FileEncryptionService
{
    public static void Encrypt(string source, string destination, string password) => throw new NotImplementedException("FileEncryptionService is filled by issue #5.");
    public static void Decrypt(string source, string destination, string password) => throw new NotImplementedException("FileEncryptionService is filled by issue #5.");
}

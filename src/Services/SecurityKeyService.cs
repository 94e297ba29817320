using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #6: only the members the window calls.</summary>
public static class SecurityKeyService
{
    public static UsbKeyDescriptor CreateUsbKey(string rootFolder, string label) => throw new NotImplementedException("SecurityKeyService is filled by issue #6.");
    public static string GenerateRecoveryCode() => throw new NotImplementedException("SecurityKeyService is filled by issue #6.");
}

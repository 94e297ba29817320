using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #6: only the members the window calls.</summary>
public static class Fido2DeviceService
{
    public static System.Threading.Tasks.Task<System.Collections.Generic.List<string>> FindDevicesAsync() => throw new NotImplementedException("Fido2DeviceService is filled by issue #6.");
}

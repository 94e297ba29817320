using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HidSharp;

namespace CipherStudio.Services;

/// <summary>
/// Finds FIDO2 security keys: HID devices whose report descriptor presents the FIDO usage page.
/// </summary>
public static class Fido2DeviceService
{
    private const uint FidoUsagePage = 0xF1D0;

    public static Task<List<string>> FindDevicesAsync() => Task.Run(() =>
        DeviceList.Local.GetHidDevices().Where(IsFidoDevice).Select(NameOf).Distinct().ToList());

    private static bool IsFidoDevice(HidDevice device)
    {
        try { return device.GetReportDescriptor().DeviceItems.Any(item => item.Usages.GetAllValues().Any(usage => usage >> 16 == FidoUsagePage)); }
        // A device that will not give its descriptor (no permission, unplugged meanwhile) is not counted.
        catch { return false; }
    }

    private static string NameOf(HidDevice device)
    {
        try { return device.GetProductName(); }
        catch { return device.DevicePath; }
    }
}

using System;

namespace CipherStudio.Services;

/// <summary>
/// The content of the Cipher Studio key file written at the root of a USB drive.
/// </summary>
public class UsbKeyDescriptor
{
    public string Label { get; set; } = "";
    public DateTimeOffset CreatedAt { get; set; }
    public string KeyMaterial { get; set; } = "";
}

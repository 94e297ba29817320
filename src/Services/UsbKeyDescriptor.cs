namespace CipherStudio.Services;

public class UsbKeyDescriptor
{
    public string Label { get; set; } = "";
}

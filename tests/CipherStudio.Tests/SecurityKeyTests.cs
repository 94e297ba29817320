/*
 * Window tests for the security key tab. They cover writing a USB key file with its label,
 * refusing a second key file in the same folder, and generating recovery codes.
 */
using System.IO;
using Avalonia.Headless.XUnit;
using Xunit;

namespace CipherStudio.Tests;

public class SecurityKeyTests
{
    [AvaloniaFact]
    public void Create_usb_key_writes_the_key_file_with_its_label()
    {
        var window = TestApp.OpenWindow();
        window.Click("SecurityKeyTabButton");
        window.Click("SecurityKeyPanel", "Create USB key");
        // Without a drive path, the tab shows this message and writes nothing.
        Assert.Equal("Choose the root folder of a dedicated USB drive first.", window.TakeMessage());

        // The key file is written into a fresh temporary folder typed in as the drive path.
        var drive = Directory.CreateTempSubdirectory("cipherstudio-usb").FullName;
        window.Type("UsbKeyPathTextBox", drive);
        window.Type("UsbKeyLabelTextBox", "Travel key");
        window.Click("SecurityKeyPanel", "Create USB key");
        Assert.StartsWith("Travel key created.", window.Text("SecurityKeyStatusText"));
        // The key file's compact JSON keeps the PascalCase property name Label.
        Assert.Contains("\"Label\":\"Travel key\"", File.ReadAllText(Path.Combine(drive, "CipherStudio.key")));

        // A second key on the same drive would replace the first one's key material.
        window.Click("SecurityKeyPanel", "Create USB key");
        Assert.Contains("already holds a Cipher Studio key file", window.TakeMessage());
    }

    [AvaloniaFact]
    public void Each_recovery_code_is_new_and_in_readable_groups()
    {
        var window = TestApp.OpenWindow();
        window.Click("SecurityKeyTabButton");
        window.Click("SecurityKeyPanel", "Generate recovery code");
        var first = window.Text("RecoveryCodeTextBox");
        window.Click("SecurityKeyPanel", "Generate recovery code");
        var second = window.Text("RecoveryCodeTextBox");

        // Two random 32-character codes from a 32-character alphabet coincide with negligible
        // chance.
        Assert.NotEqual(first, second);
        Assert.Matches("^([A-HJ-NP-Z2-9]{4}-){7}[A-HJ-NP-Z2-9]{4}$", second);
        Assert.True(window.Get<Avalonia.Controls.TextBox>("RecoveryCodeTextBox").IsVisible);
    }
}

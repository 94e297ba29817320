/*
 * Tests single-file encryption and folder vaults at the service level, plus the input checks of
 * the file and volume tabs in the window. All tests in the class write into one temporary folder
 * created once for the class.
 */
using System;
using System.IO;
using System.Linq;
using Avalonia.Headless.XUnit;
using CipherStudio.Services;
using Xunit;

namespace CipherStudio.Tests;

public class FileVaultTests
{
    private static readonly string Work = Directory.CreateTempSubdirectory("cipherstudio-files").FullName;

    [Fact]
    public void A_file_comes_back_byte_for_byte_and_a_wrong_password_writes_nothing()
    {
        var source = Path.Combine(Work, "report.pdf");
        // Each byte is i * 7 wrapped to a byte, so the 5000 bytes vary; i = 40 gives 280, stored
        // as 24.
        File.WriteAllBytes(source, Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray());
        FileEncryptionService.Encrypt(source, source + ".csfile", "correct horse");
        FileEncryptionService.Decrypt(source + ".csfile", Path.Combine(Work, "copy.pdf"), "correct horse");
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(Work, "copy.pdf")));

        // A wrong password throws with a message about the password and leaves no output file
        // behind.
        var refused = Assert.Throws<InvalidOperationException>(() => FileEncryptionService.Decrypt(source + ".csfile", Path.Combine(Work, "wrong.pdf"), "wrong horse"));
        Assert.Contains("password", refused.Message);
        Assert.False(File.Exists(Path.Combine(Work, "wrong.pdf")));
        // A file that was never encrypted is refused with the same exception type.
        Assert.Throws<InvalidOperationException>(() => FileEncryptionService.Decrypt(source, Path.Combine(Work, "plain.pdf"), "correct horse"));
    }

    [Fact]
    public void A_folder_tree_comes_back_with_its_subfolders_and_empty_files()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Work, "tree")).FullName;
        // An empty subfolder and a zero-length file check that the archive keeps both.
        Directory.CreateDirectory(Path.Combine(folder, "sub", "empty folder"));
        File.WriteAllText(Path.Combine(folder, "sub", "notes.txt"), "secret notes");
        File.WriteAllBytes(Path.Combine(folder, "empty.bin"), []);
        VaultService.Create(folder, Path.Combine(Work, "tree.csvault"), "vault password");
        var restored = Path.Combine(Work, "restored");
        // Decryption fails before any extraction, so nothing lands in restored and the next Unlock
        // can extract there.
        Assert.Throws<InvalidOperationException>(() => VaultService.Unlock(Path.Combine(Work, "tree.csvault"), restored, "not the password"));
        VaultService.Unlock(Path.Combine(Work, "tree.csvault"), restored, "vault password");

        Assert.Equal("secret notes", File.ReadAllText(Path.Combine(restored, "sub", "notes.txt")));
        Assert.Empty(File.ReadAllBytes(Path.Combine(restored, "empty.bin")));
        Assert.True(Directory.Exists(Path.Combine(restored, "sub", "empty folder")));
    }

    [AvaloniaFact]
    public void The_window_refuses_a_missing_path_or_a_short_password()
    {
        var window = TestApp.OpenWindow();
        window.Click("FileTabButton");
        window.Click("FileEncryptionPanel", "Encrypt copy");
        Assert.Equal("Choose a file first.", window.Text("FileEncryptionStatusText"));
        window.Type("FilePathTextBox", Path.Combine(Work, "report.pdf"));
        window.Type("FilePasswordTextBox", "short");
        // The path is set, so the remaining refusal comes from the 8-character password minimum.
        window.Click("FileEncryptionPanel", "Decrypt copy");
        Assert.Equal("Use a password of at least 8 characters.", window.Text("FileEncryptionStatusText"));

        window.Click("VolumeTabButton");
        window.Click("VolumeEncryptionPanel", "Create vault");
        Assert.Equal("Choose a folder to place in the vault first.", window.Text("VolumeStatusText"));
        // Work exists, so the folder check passes and only the vault password length is refused.
        window.Type("VaultSourceTextBox", Work);
        window.Type("VaultPasswordTextBox", "short");
        window.Click("VolumeEncryptionPanel", "Create vault");
        Assert.Equal("Use a vault password of at least 8 characters.", window.Text("VolumeStatusText"));
    }
}

/*
 * Tests Profile Vaults through the window and password CSV import at the service level. The first
 * test creates a vault and saves an entry, then reopens the vault in a second window on the same
 * data folder. A wrong password and an unknown username must get one shared message there. The
 * second test feeds a crafted CSV through PasswordCsvImportService and
 * ProfileVaultService.ValidateItem.
 */
using System;
using System.IO;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using CipherStudio.Services;
using Xunit;

namespace CipherStudio.Tests;

public class ProfileVaultTests
{
    [AvaloniaFact]
    public void A_vault_keeps_its_entries_and_opens_only_with_its_master_password()
    {
        var window = TestApp.OpenWindow();
        window.Click("ProfileVaultTabButton");
        window.Type("ProfileUsernameTextBox", "alice");
        window.Type("ProfileMasterPasswordTextBox", "master password");
        window.Click("ProfileVaultPanel", "Create vault");
        window.Type("ProfileItemTitleTextBox", "Mail");
        window.Type("ProfileItemUsernameTextBox", "alice@example.org");
        window.Click("ProfileVaultPanel", "Save entry");
        // The entry has no secret yet, so ValidateItem's message is shown and nothing is saved.
        Assert.Equal("Enter the password or secret to store.", window.TakeMessage());
        window.Type("ProfileItemSecretTextBox", "hunter2!");
        window.Click("ProfileVaultPanel", "Save entry");
        Assert.Equal("Encrypted entry saved (1 total).", window.Text("ProfileVaultStatusText"));
        // A second Create for the same username is refused because the vault file already exists.
        window.Click("ProfileVaultPanel", "Create vault");
        Assert.Contains("already has a Profile Vault", window.TakeMessage());

        // Keeping the data folder lets the new window find the vault file written by the first
        // one.
        var restarted = TestApp.OpenWindow(newDataFolder: false);
        restarted.Click("ProfileVaultTabButton");
        // The vault file name hashes the lower-cased username, so ALICE reaches alice's vault and
        // only the password is wrong.
        restarted.Type("ProfileUsernameTextBox", "ALICE");
        restarted.Type("ProfileMasterPasswordTextBox", "wrong password");
        restarted.Click("ProfileVaultPanel", "Open vault");
        Assert.Equal("The username or master password is incorrect.", restarted.TakeMessage());
        restarted.Type("ProfileUsernameTextBox", "bob");
        restarted.Click("ProfileVaultPanel", "Open vault");
        Assert.Equal("The username or master password is incorrect.", restarted.TakeMessage());

        restarted.Type("ProfileUsernameTextBox", "alice");
        restarted.Type("ProfileMasterPasswordTextBox", "master password");
        restarted.Click("ProfileVaultPanel", "Open vault");
        Assert.Equal("Profile Vault opened (1 saved item(s)).", restarted.Text("ProfileVaultStatusText"));
        var row = Assert.IsType<Border>(Assert.Single(restarted.Get<StackPanel>("ProfileItemsPanel").Children));
        // The row shows the title and username joined by two spaces, a middle dot and two spaces.
        Assert.Equal("Mail  ·  alice@example.org", ((TextBlock)row.Child!).Text);
    }

    [Fact]
    public void A_password_csv_is_read_row_by_row_and_a_row_without_password_is_refused()
    {
        var csv = Path.Combine(Directory.CreateTempSubdirectory("cipherstudio-csv").FullName, "export.csv");
        // The file uses CRLF rows. Its first data row has a quoted comma, a doubled quote and a
        // line break inside quotes. Its second row has an empty name and an empty password.
        File.WriteAllText(csv, "name,url,username,password,note\r\n\"Bank, main\",https://bank.example,al,\"pa\"\"ss\",\"two\nlines\"\r\n,https://shop.example,al,,\r\n");
        var items = PasswordCsvImportService.Read(csv);

        Assert.Equal(2, items.Count);
        Assert.Equal(("Bank, main", "al", "pa\"ss", "two\nlines"), (items[0].Title, items[0].Username, items[0].Secret, items[0].Notes));
        // The empty name falls back to the row's URL.
        Assert.Equal("https://shop.example", items[1].Title);
        ProfileVaultService.ValidateItem(items[0]);
        // The second item's empty secret fails validation even though its title is set.
        Assert.Throws<ArgumentException>(() => ProfileVaultService.ValidateItem(items[1]));

        // Without a password column, Read refuses the whole file.
        File.WriteAllText(csv, "name,url,username\nBank,https://bank.example,al\n");
        Assert.Contains("no password column", Assert.Throws<InvalidDataException>(() => PasswordCsvImportService.Read(csv)).Message);
    }
}

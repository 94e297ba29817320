/*
 * Headless Avalonia tests for the admin panel and the update check, driven through TestApp and the
 * window helpers Click, Type and Text. They cover admin sign-in and creating, disabling and
 * deleting accounts. They also check that saving and resetting the title and footer reaches both
 * the header and settings.json. The remaining tests cover version comparison in
 * UpdateService.IsNewer and the update offer shown at start when a local HTTP listener serves a
 * newer manifest.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using CipherStudio.CrossPlatform;
using CipherStudio.Services;
using Xunit;

namespace CipherStudio.Tests;

public class AdminUpdateTests
{
    /// <summary>
    /// Opens the version overlay by clicking the Button that holds the version badge text, then
    /// goes to Admin and signs in.
    /// </summary>
    private static void SignIn(MainWindow window, string username, string password)
    {
        ((Button)window.Get<TextBlock>("VersionBadgeText").Parent!).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(window.Get<Control>("VersionOverlay").IsVisible);
        window.Click("VersionOverlay", "Admin");
        window.Type("AdminUsernameTextBox", username);
        window.Type("AdminPasswordTextBox", password);
        window.Click("AdminLoginPanel", "Sign in");
    }

    /// <summary>
    /// Picks the account row's button by its Tag, which holds the username, and its caption.
    /// RunJobs then drains queued UI work so the status text is updated before the caller asserts.
    /// </summary>
    private static void ClickAccountButton(MainWindow window, string username, string caption)
    {
        window.Get<StackPanel>("AdminAccountsPanel").GetLogicalDescendants().OfType<Button>()
            .First(button => (string?)button.Tag == username && (string?)button.Content == caption).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void Admin_accounts_sign_in_and_are_created_disabled_and_deleted()
    {
        var window = TestApp.OpenWindow();
        // The later successful sign-in with " ADMIN " shows that the username is trimmed and
        // compared without regard to case.
        SignIn(window, " ADMIN ", "wrong password");
        Assert.True(window.Get<Control>("AdminLoginErrorText").IsVisible);
        SignIn(window, " ADMIN ", "cipherstudio");
        Assert.True(window.Get<Control>("AdminSettingsPanel").IsVisible);
        Assert.Equal("Signed in as admin", window.Text("AdminSignedInAsText"));

        window.Type("NewAdminUsernameTextBox", "editor");
        // A five-character password is refused by the 8-character minimum before any account is
        // created.
        window.Type("NewAdminPasswordTextBox", "short");
        window.Type("NewAdminConfirmPasswordTextBox", "short");
        window.Click("AdminSettingsPanel", "Create account");
        Assert.Equal("Use a password of at least 8 characters.", window.Text("AdminAccountStatusText"));
        window.Type("NewAdminPasswordTextBox", "editor password");
        window.Type("NewAdminConfirmPasswordTextBox", "editor password");
        window.Click("AdminSettingsPanel", "Create account");
        Assert.Equal("Account 'editor' created.", window.Text("AdminAccountStatusText"));
        ClickAccountButton(window, "editor", "Disable");
        Assert.Equal("Account 'editor' disabled.", window.Text("AdminAccountStatusText"));

        window.Click("AdminSettingsPanel", "Sign out");
        window.Click("AdminOverlay", "Close");
        // The disabled account's correct password still fails to sign in.
        SignIn(window, "editor", "editor password");
        Assert.True(window.Get<Control>("AdminLoginErrorText").IsVisible);
        SignIn(window, "admin", "cipherstudio");
        ClickAccountButton(window, "editor", "Delete");
        // Deleting asks for confirmation; the account goes only after Yes.
        window.Click("DialogYesButton");
        Assert.Equal("Account 'editor' deleted.", window.Text("AdminAccountStatusText"));
        // Afterwards the account service lists admin alone.
        Assert.Equal(["admin"], AdminAccountService.GetAccounts().Select(account => account.Username));
    }

    [AvaloniaFact]
    public void Admin_save_and_reset_reach_the_header_and_the_settings_file()
    {
        var window = TestApp.OpenWindow();
        // The test reads the file from TestApp.DataFolder to see what Save actually wrote.
        var settingsFile = Path.Combine(TestApp.DataFolder, "settings.json");
        SignIn(window, "admin", "cipherstudio");
        // Surrounding spaces are trimmed, while the text's upper case is kept.
        window.Type("AdminTitleTextBox", "  NIGHT DESK ");
        window.Type("AdminFooterTextBox", "");
        window.Click("AdminSettingsPanel", "Save");
        Assert.Equal("NIGHT DESK", window.Text("HeaderTitleText"));
        // An emptied editor saves the same default that the window falls back to.
        Assert.Equal(new AppSettings().FooterText, window.Text("FooterTextBlock"));
        // Indented serialization writes a space after the colon, which this string match depends
        // on.
        Assert.Contains("\"AppTitle\": \"NIGHT DESK\"", File.ReadAllText(settingsFile));

        window.Click("AdminSettingsPanel", "Reset");
        window.Click("DialogYesButton");
        Assert.Equal("CIPHER STUDIO", window.Text("HeaderTitleText"));
        Assert.Contains("\"AppTitle\": \"CIPHER STUDIO\"", File.ReadAllText(settingsFile));
    }

    [Fact]
    public void Only_a_higher_version_than_the_program_is_newer()
    {
        // Together these three cases hold only when the program's own version is 1.4.0.
        Assert.False(UpdateService.IsNewer(new UpdateManifest { Version = "1.3.9" }));
        Assert.False(UpdateService.IsNewer(new UpdateManifest { Version = "v1.4.0" }));
        Assert.True(UpdateService.IsNewer(new UpdateManifest { Version = "1.4.1" }));
    }

    [AvaloniaFact]
    public void At_start_a_newer_release_is_offered_and_later_closes_it()
    {
        // Fixed loopback port; the listener answers just one request.
        using var server = new HttpListener { Prefixes = { "http://127.0.0.1:18765/" } };
        server.Start();
        server.GetContextAsync().ContinueWith(request =>
        {
            using var response = request.Result.Response;
            // A camelCase body without installer URLs, so those fields stay empty.
            response.OutputStream.Write("""{ "version": "9.0.0", "releaseDate": "1 June 2030", "details": "Faster" }"""u8);
        });
        // The settings go into a fresh data folder, and newDataFolder: false makes the window
        // start on that same folder and read the manifest address.
        TestApp.NewDataFolder();
        SettingsService.Save(new AppSettings { UpdateManifestUrl = "http://127.0.0.1:18765/manifest.json" });
        var window = TestApp.OpenWindow(newDataFolder: false);
        // Polls up to 100 times at 50 ms, about five seconds, running UI jobs so the asynchronous
        // check can show the overlay.
        for (var wait = 0; wait < 100 && !window.Get<Control>("UpdateOverlay").IsVisible; wait++)
        {
            Thread.Sleep(50);
            Dispatcher.UIThread.RunJobs();
        }

        Assert.True(window.Get<Control>("UpdateOverlay").IsVisible);
        Assert.Equal(("9.0.0", "1 June 2030", "Faster"), (window.Text("UpdateVersionText"), window.Text("UpdateReleaseDateText"), window.Text("UpdateDetailsText")));
        window.Click("UpdateLaterButton");
        Assert.False(window.Get<Control>("UpdateOverlay").IsVisible);
    }
}

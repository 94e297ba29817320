/*
 * Checks that the window applies a saved settings file on startup and shows exactly one panel for
 * each tab and picker choice. Panels lists the three text panels first, then the panels of the
 * four other tabs in tab order, so tab i maps to Panels[i + 3].
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;

namespace CipherStudio.Tests;

public class WindowTests
{
    private static readonly string[] Panels = ["PlayfairPanel", "MoreCiphersPanel", "MorsePanel", "FileEncryptionPanel", "VolumeEncryptionPanel", "SecurityKeyPanel", "ProfileVaultPanel"];

    [AvaloniaFact]
    public void Opens_with_the_saved_settings_applied()
    {
        // NewDataFolder only sets the folder path, so the CipherStudio folder is created here
        // before settings.json is written to it.
        var folder = TestApp.NewDataFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "settings.json"),
            """{ "VersionText": " v9.9 ", "ReleaseDate": "1 May 2030", "ReleaseDetails": "Details", "PatchNotes": "", "AppTitle": "MY STUDIO", "Subtitle": "Sub", "FooterText": "Foot" }""");
        // Keeping the prepared folder makes the window load the settings file written above.
        var window = TestApp.OpenWindow(newDataFolder: false);

        Assert.Equal("MY STUDIO", window.Title);
        Assert.Equal("MY STUDIO", window.Text("HeaderTitleText"));
        Assert.Equal("Sub", window.Text("HeaderSubtitleText"));
        // The spaces around " v9.9 " are expected to be trimmed.
        Assert.Equal("v9.9", window.Text("VersionBadgeText"));
        Assert.Equal("Foot", window.Text("FooterTextBlock"));
        Assert.Equal("v9.9", window.Text("AboutVersionText"));
        Assert.Equal("1 May 2030", window.Text("AboutReleaseDateText"));
        Assert.Equal("Details", window.Text("AboutDetailsText"));
        // An empty PatchNotes value shows this placeholder, while the admin edit box stays empty.
        Assert.Equal("No patch notes have been added for this release.", window.Text("AboutPatchNotesText"));
        Assert.Equal("", window.Text("AdminPatchNotesTextBox"));
        Assert.All(new[] { "VersionOverlay", "AdminOverlay", "UpdateOverlay", "DialogOverlay", "ProfileEntriesArea", "RecoveryCodeTextBox" },
            name => Assert.False(window.Get<Control>(name).IsVisible));
    }

    [AvaloniaFact]
    public void Each_tab_and_method_shows_exactly_its_panel()
    {
        var window = TestApp.OpenWindow();
        // Visibility is read again on each call, so the function reflects the current tab.
        string[] VisiblePanels() => Panels.Where(name => window.Get<Control>(name).IsVisible).ToArray();
        Assert.Equal(["PlayfairPanel"], VisiblePanels());

        string[] tabs = ["FileTabButton", "VolumeTabButton", "SecurityKeyTabButton", "ProfileVaultTabButton"];
        for (var i = 0; i < tabs.Length; i++)
        {
            window.Click(tabs[i]);
            Assert.Equal([Panels[i + 3]], VisiblePanels());
            Assert.False(window.Get<Control>("TextMethodPickerArea").IsVisible);
        }

        var picker = window.Get<ComboBox>("MethodPickerComboBox");
        for (var index = 0; index < 11; index++)
        {
            // The text tab is clicked on every pass because picking a method must work after a tab
            // change too.
            window.Click("TextTabButton");
            picker.SelectedIndex = index;
            // Example: index 5 gives MoreCiphersPanel with AdditionalCipherComboBox at 3; index 10
            // gives MorsePanel with mode 1.
            var (panel, modeBox, mode) = index < 2 ? (0, "PlayfairModeComboBox", index) : index < 9 ? (1, "AdditionalCipherComboBox", index - 2) : (2, "MorseModeComboBox", index - 9);
            Assert.Equal([Panels[panel]], VisiblePanels());
            Assert.Equal(mode, window.Get<ComboBox>(modeBox).SelectedIndex);
        }
    }
}

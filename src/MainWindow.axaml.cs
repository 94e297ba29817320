/*
 * Loads saved settings once at construction, copies them into the header, about and admin editor
 * controls, and switches which workspace panel is visible. Each tab click handler calls one Show
 * method, which hides every other panel and calls SetPrimaryClass with true for its own tab button
 * and false for the rest. The text workspace is split further by the method picker's index: 0–1 go
 * to Playfair, 2–8 to the additional ciphers, and 9 or more to Morse. Both
 * MethodPickerSelectionChanged and ShowSelectedTextMethod rely on these ranges.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using CipherStudio.Services;
using OwnCiphers = CipherStudio.Core.Ciphers;

namespace CipherStudio.CrossPlatform;

public partial class MainWindow : Window
{
    /// <summary>
    /// Filled by SettingsService.Load in the constructor. ApplySettingsToUi and LoadAdminEditors
    /// both read from it.
    /// </summary>
    private AppSettings _settings;
    private UpdateManifest? _pendingUpdate;
    private bool _isAdminAuthenticated;
    private string? _currentAdminUsername;
    private bool _isInstallingUpdate;
    private ProfileVault? _openProfileVault;
    private string? _openProfileMasterPassword;

    public MainWindow()
    {
        // Must run first, because every following call assigns to named controls that are only set
        // up here.
        InitializeComponent();
        // Settings are loaded before the two methods that read _settings. The later steps then
        // show the text workspace with a default method.
        _settings = SettingsService.Load();
        ApplySettingsToUi();
        LoadAdminEditors();
        ShowTextWorkspace();
        UpdateAdditionalCipherDetails();
        RefreshVolumes();
    }

    /// <summary>
    /// Only index 0 counts as reversible. Any other index, including -1 for no selection, yields
    /// false.
    /// </summary>
    private bool UseReversiblePlayfair => PlayfairModeComboBox.SelectedIndex == 0;
    private bool UseReversibleMorse => MorseModeComboBox.SelectedIndex == 0;

    private void ApplySettingsToUi()
    {
        // Null, empty or whitespace settings fall back to the built-in text. Anything else is
        // trimmed.
        HeaderTitleText.Text = CleanOrDefault(_settings.AppTitle, "CIPHER STUDIO");
        HeaderSubtitleText.Text = CleanOrDefault(_settings.Subtitle, "Playfair cipher + Morse code encoder / decoder");
        VersionBadgeText.Text = CleanOrDefault(_settings.VersionText, "v1.4.0");
        FooterTextBlock.Text = CleanOrDefault(_settings.FooterText, "Cipher Studio is developed by Fenlafen — Jordan Hale");

        // Copies the badge's already resolved text, so it shares the same fallback. It must stay
        // after the badge is set.
        AboutVersionText.Text = VersionBadgeText.Text;
        AboutReleaseDateText.Text = CleanOrDefault(_settings.ReleaseDate, "14 August 2026");
        AboutDetailsText.Text = CleanOrDefault(_settings.ReleaseDetails, "Cipher Studio is a lightweight encryption workspace for Playfair Cipher and Morse Code, developed by Fenlafen.");
        AboutPatchNotesText.Text = CleanOrDefault(_settings.PatchNotes, "No patch notes have been added for this release.");
        // Taken from the resolved header title, so the window title gets the same fallback and
        // trimming.
        Title = HeaderTitleText.Text;
    }

    private void LoadAdminEditors()
    {
        // The editors get the raw setting values, with no trim or fallback, so an empty setting
        // shows as an empty box.
        AdminVersionTextBox.Text = _settings.VersionText;
        AdminReleaseDateTextBox.Text = _settings.ReleaseDate;
        AdminReleaseDetailsTextBox.Text = _settings.ReleaseDetails;
        AdminPatchNotesTextBox.Text = _settings.PatchNotes;
        AdminTitleTextBox.Text = _settings.AppTitle;
        AdminSubtitleTextBox.Text = _settings.Subtitle;
        AdminFooterTextBox.Text = _settings.FooterText;
        RefreshAdminAccounts();
    }

    private static string CleanOrDefault(string value, string fallback)
    {
        // IsNullOrWhiteSpace also accepts null, so null returns the fallback. For example, "
        // Notes " becomes "Notes" and "   " becomes the fallback.
        return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
    }

    private void TextTab_Click(object? sender, RoutedEventArgs e) => ShowTextWorkspace();
    private void FileTab_Click(object? sender, RoutedEventArgs e) => ShowFileEncryption();
    private void VolumeTab_Click(object? sender, RoutedEventArgs e) => ShowVolumeEncryption();
    private void SecurityKeyTab_Click(object? sender, RoutedEventArgs e) => ShowSecurityKeyWorkspace();
    private void ProfileVaultTab_Click(object? sender, RoutedEventArgs e) => ShowProfileVaultWorkspace();

    private void MethodPickerSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Returns early while the picker control is still null.
        if (MethodPickerComboBox is null) return;

        var selectedIndex = MethodPickerComboBox.SelectedIndex;
        // Switches to the text tab first, which already picks a panel from the index. The branch
        // below then sets the sub-mode and shows the panel again.
        ShowTextWorkspace();

        // Maps the picker index to a sub-combo. For example, index 1 sets Playfair mode 1, index 5
        // sets AdditionalCipherComboBox to 3 (5 − 2), and index 10 sets Morse mode 1 (10 − 9).
        if (selectedIndex < 2)
        {
            PlayfairModeComboBox.SelectedIndex = selectedIndex;
            ShowPlayfair();
        }
        else if (selectedIndex < 9)
        {
            AdditionalCipherComboBox.SelectedIndex = selectedIndex - 2;
            ShowMoreCiphers();
        }
        else
        {
            MorseModeComboBox.SelectedIndex = selectedIndex - 9;
            ShowMorse();
        }
    }

    /// <summary>
    /// Hides only the non-text workspaces. ShowSelectedTextMethod decides which text panel is
    /// visible.
    /// </summary>
    private void ShowTextWorkspace()
    {
        FileEncryptionPanel.IsVisible = false;
        VolumeEncryptionPanel.IsVisible = false;
        SecurityKeyPanel.IsVisible = false;
        ProfileVaultPanel.IsVisible = false;
        SetPrimaryClass(TextTabButton, true);
        SetPrimaryClass(FileTabButton, false);
        SetPrimaryClass(VolumeTabButton, false);
        SetPrimaryClass(SecurityKeyTabButton, false);
        SetPrimaryClass(ProfileVaultTabButton, false);
        TextMethodPickerArea.IsVisible = true;

        // With nothing selected, falls back to entry 0, so the Playfair panel is shown.
        if (MethodPickerComboBox.SelectedIndex < 0)
        {
            MethodPickerComboBox.SelectedIndex = 0;
        }

        ShowSelectedTextMethod();
    }

    private void ShowSelectedTextMethod()
    {
        var selectedIndex = MethodPickerComboBox.SelectedIndex;
        // Exactly one of the three text panels ends up visible for any index, including -1, which
        // counts as Playfair.
        PlayfairPanel.IsVisible = selectedIndex < 2;
        MoreCiphersPanel.IsVisible = selectedIndex >= 2 && selectedIndex < 9;
        MorsePanel.IsVisible = selectedIndex >= 9;
    }

    /// <summary>
    /// Hides all three text panels and the picker area, so no text method shows beside the file
    /// panel.
    /// </summary>
    private void ShowFileEncryption()
    {
        PlayfairPanel.IsVisible = false;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = false;
        VolumeEncryptionPanel.IsVisible = false;
        SecurityKeyPanel.IsVisible = false;
        ProfileVaultPanel.IsVisible = false;
        FileEncryptionPanel.IsVisible = true;
        SetPrimaryClass(TextTabButton, false);
        SetPrimaryClass(FileTabButton, true);
        SetPrimaryClass(VolumeTabButton, false);
        SetPrimaryClass(SecurityKeyTabButton, false);
        SetPrimaryClass(ProfileVaultTabButton, false);
        TextMethodPickerArea.IsVisible = false;
    }

    private void ShowVolumeEncryption()
    {
        PlayfairPanel.IsVisible = false;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = false;
        FileEncryptionPanel.IsVisible = false;
        SecurityKeyPanel.IsVisible = false;
        ProfileVaultPanel.IsVisible = false;
        VolumeEncryptionPanel.IsVisible = true;
        SetPrimaryClass(TextTabButton, false);
        SetPrimaryClass(FileTabButton, false);
        SetPrimaryClass(VolumeTabButton, true);
        SetPrimaryClass(SecurityKeyTabButton, false);
        SetPrimaryClass(ProfileVaultTabButton, false);
        TextMethodPickerArea.IsVisible = false;
        // Calls RefreshVolumes each time this tab is shown, as the constructor does once at
        // startup.
        RefreshVolumes();
    }

    private void ShowSecurityKeyWorkspace()
    {
        PlayfairPanel.IsVisible = false;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = false;
        FileEncryptionPanel.IsVisible = false;
        VolumeEncryptionPanel.IsVisible = false;
        ProfileVaultPanel.IsVisible = false;
        SecurityKeyPanel.IsVisible = true;
        SetPrimaryClass(TextTabButton, false);
        SetPrimaryClass(FileTabButton, false);
        SetPrimaryClass(VolumeTabButton, false);
        SetPrimaryClass(SecurityKeyTabButton, true);
        SetPrimaryClass(ProfileVaultTabButton, false);
        // The picker area is hidden as on the other non-text tabs. Returning to the text tab shows
        // it again.
        TextMethodPickerArea.IsVisible = false;
    }

    private void ShowProfileVaultWorkspace()
    {
        PlayfairPanel.IsVisible = false;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = false;
        FileEncryptionPanel.IsVisible = false;
        VolumeEncryptionPanel.IsVisible = false;
        SecurityKeyPanel.IsVisible = false;
        ProfileVaultPanel.IsVisible = true;
        SetPrimaryClass(TextTabButton, false);
        SetPrimaryClass(FileTabButton, false);
        SetPrimaryClass(VolumeTabButton, false);
        SetPrimaryClass(SecurityKeyTabButton, false);
        SetPrimaryClass(ProfileVaultTabButton, true);
        TextMethodPickerArea.IsVisible = false;
    }

    /// <summary>
    /// Toggles only the text panels and leaves tab styling alone. It is called after
    /// ShowTextWorkspace has set the tabs.
    /// </summary>
    private void ShowPlayfair()
    {
        PlayfairPanel.IsVisible = true;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = false;
    }

    /// <summary>
    /// Same as ShowPlayfair but leaves only the Morse panel visible. It is used for picker index 9
    /// and above.
    /// </summary>
    private void ShowMorse()
    {
        PlayfairPanel.IsVisible = false;
        MoreCiphersPanel.IsVisible = false;
        MorsePanel.IsVisible = true;
    }
}

/*
 * Connects the main window's extra-cipher, Morse, version, admin and update controls to static
 * service classes, and writes results or error text back into the controls. Input is read from
 * text boxes, with null turned into an empty string, before it goes to a service; failures are
 * caught and shown as messages or colored status text instead of leaving the handler. Admin
 * session state lives in _isAdminAuthenticated and _currentAdminUsername, which TryAdminLogin sets
 * and AdminLogout_Click clears, and the account list is rebuilt from the service after every
 * change. A newer manifest found by CheckForUpdatesAsync is kept in _pendingUpdate until
 * InstallUpdate_Click downloads it, launches it and closes the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CipherStudio.Services;

namespace CipherStudio.CrossPlatform;

public partial class MainWindow : Window
{
    /// <summary>
    /// Chooses the cipher by the combo box's selected index. Any index other than 0–5, including -1
    /// when nothing is selected, falls through to the AES branch. For Caesar, decryption reuses the
    /// same method with the shift negated, so parameter "3" with decrypt set calls Caesar(input,
    /// -3). Integer parameters go through ParseInteger, so bad input throws ArgumentException with
    /// a readable message.
    /// </summary>
    private string TransformAdditionalCipher(bool decrypt)
    {
        string input = AdditionalCipherInputTextBox.Text ?? "";
        string parameter = AdditionalCipherParameterTextBox.Text ?? "";
        return AdditionalCipherComboBox.SelectedIndex switch
        {
            0 => AdditionalCiphers.Caesar(input, decrypt ? -ParseInteger(parameter, "shift") : ParseInteger(parameter, "shift")),
            1 => AdditionalCiphers.Vigenere(input, parameter, decrypt),
            2 => decrypt ? AdditionalCiphers.RailFenceDecrypt(input, ParseInteger(parameter, "rails")) : AdditionalCiphers.RailFenceEncrypt(input, ParseInteger(parameter, "rails")),
            3 => AdditionalCiphers.Atbash(input),
            4 => TransformAffine(input, parameter, decrypt),
            5 => decrypt ? AdditionalCiphers.BaconDecrypt(input) : AdditionalCiphers.BaconEncrypt(input),
            _ => decrypt ? AdditionalCiphers.AesDecrypt(input, parameter) : AdditionalCiphers.AesEncrypt(input, parameter)
        };
    }

    /// <summary>
    /// Splits the parameter on commas, trims each part and parses it, so "5, 8" gives A=5 and B=8.
    /// Every part is parsed before the count is checked. "5,x" therefore fails with the "valid
    /// Affine key" message, while "5" or "5,8,1" fails the two-key check. An empty parameter splits
    /// into one empty part and fails parsing.
    /// </summary>
    private static string TransformAffine(string text, string parameter, bool decrypt)
    {
        int[] keys = parameter.Split(',').Select(value => ParseInteger(value.Trim(), "Affine key")).ToArray();
        if (keys.Length != 2) throw new ArgumentException("Enter Affine keys as A,B (for example 5,8).");
        return AdditionalCiphers.Affine(text, keys[0], keys[1], decrypt);
    }

    /// <summary>
    /// Uses int.TryParse, so empty text, non-digits and values outside the int range (for example
    /// "99999999999") all become an ArgumentException that names the label. Callers can then show
    /// that message directly.
    /// </summary>
    private static int ParseInteger(string value, string label)
    {
        if (!int.TryParse(value, out int result)) throw new ArgumentException($"Enter a valid {label} number.");
        return result;
    }

    /// <summary>
    /// Runs inside RunSafely, as the decode and admin-save handlers do. UseReversibleMorse is
    /// passed to both encode and decode, so the same mode applies in both directions.
    /// </summary>
    private void MorseEncode_Click(object? sender, RoutedEventArgs e)
    {
        RunSafely(() => MorseOutputTextBox.Text = MorseCodeCipher.Encode(MorseInputTextBox.Text ?? "", UseReversibleMorse));
    }

    private void MorseDecode_Click(object? sender, RoutedEventArgs e)
    {
        RunSafely(() => MorseOutputTextBox.Text = MorseCodeCipher.Decode(MorseInputTextBox.Text ?? "", UseReversibleMorse));
    }

    /// <summary>
    /// The input text is kept in a local before it is overwritten; without it, both boxes would end
    /// up holding the output text.
    /// </summary>
    private void MorseSwap_Click(object? sender, RoutedEventArgs e)
    {
        var input = MorseInputTextBox.Text;
        MorseInputTextBox.Text = MorseOutputTextBox.Text;
        MorseOutputTextBox.Text = input;
    }

    /// <summary>
    /// async void is the form an event handler needs here; a null output is passed on as an empty
    /// string.
    /// </summary>
    private async void MorseCopy_Click(object? sender, RoutedEventArgs e)
    {
        await CopyIfPresentAsync(MorseOutputTextBox.Text ?? "");
    }

    /// <summary>
    /// The same button starts and stops playback. If audio is already playing, it stops it,
    /// restores the label and returns.
    /// </summary>
    private async void MorsePlayAudio_Click(object? sender, RoutedEventArgs e)
    {
        if (MorseAudioPlayer.IsPlaying)
        {
            MorseAudioPlayer.Stop();
            MorsePlayAudioButton.Content = "Play Morse audio";
            return;
        }
        try
        {
            // The label changes before the await, so a second click during playback reaches the
            // stop branch above. The finally block puts the label back whether playback ended, was
            // stopped or threw.
            MorsePlayAudioButton.Content = "Stop audio";
            await MorseAudioPlayer.PlayAsync(MorseOutputTextBox.Text ?? "");
        }
        catch (Exception exception) { ShowMessage(exception.Message); }
        finally { MorsePlayAudioButton.Content = "Play Morse audio"; }
    }

    private async void MorseSaveAudio_Click(object? sender, RoutedEventArgs e)
    {
        try
        {
            // The picker returns null when the user cancels. The null-conditional path then stays
            // null and nothing is written.
            var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Save Morse audio",
                SuggestedFileName = "CipherStudio-Morse.wav",
                DefaultExtension = "wav",
                FileTypeChoices = new[] { new FilePickerFileType("WAV audio") { Patterns = new[] { "*.wav" } } }
            });
            // Path.LocalPath turns the picker's URI into a file-system path for ExportWav, which
            // receives the text of the output box.
            string? path = file?.Path.LocalPath;
            if (!string.IsNullOrEmpty(path))
                MorseAudioPlayer.ExportWav(MorseOutputTextBox.Text ?? "", path);
        }
        catch (Exception exception) { ShowMessage(exception.Message); }
    }

    private async void MorseDecodeAudio_Click(object? sender, RoutedEventArgs e)
    {
        try
        {
            // AllowMultiple is false, so at most one file comes back. A cancelled picker gives an
            // empty list, which FirstOrDefault turns into null and the whitespace check turns into
            // an early return.
            var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Choose Morse audio",
                AllowMultiple = false,
                FileTypeFilter = new[] { new FilePickerFileType("Audio files") { Patterns = new[] { "*.wav", "*.mp3", "*.m4a" } } }
            });
            string? path = files.FirstOrDefault()?.Path.LocalPath;
            if (string.IsNullOrWhiteSpace(path)) return;
            // Non-WAV files are converted first, and the decoded text replaces the output box, not
            // the input box.
            string wavPath = await ConvertToWavAsync(path);
            MorseOutputTextBox.Text = MorseAudioDecoder.DecodeWav(wavPath);
        }
        catch (Exception exception) { ShowMessage(exception.Message); }
    }

    /// <summary>
    /// Files whose extension is ".wav" in any letter case are returned unchanged. Any other
    /// extension needs macOS and is converted with the afconvert tool into a WAVE file of 16-bit
    /// little-endian integer samples. ArgumentList passes each path as a single argument, so spaces
    /// in file names need no quoting.
    /// </summary>
    private static async Task<string> ConvertToWavAsync(string inputPath)
    {
        if (Path.GetExtension(inputPath).Equals(".wav", StringComparison.OrdinalIgnoreCase)) return inputPath;
        if (!OperatingSystem.IsMacOS()) throw new PlatformNotSupportedException("MP3 and M4A decoding is available in the macOS edition.");
        // The output always uses the same name in the temp folder, so each conversion writes over
        // the previous one.
        string outputPath = Path.Combine(Path.GetTempPath(), "CipherStudio-Morse-Upload.wav");
        using var process = Process.Start(new ProcessStartInfo
        {
            FileName = "afconvert", ArgumentList = { inputPath, "-f", "WAVE", "-d", "LEI16", outputPath },
            UseShellExecute = false, CreateNoWindow = true
        }) ?? throw new InvalidOperationException("macOS could not convert the audio file.");
        // The exit code is read only after the process has finished. A non-zero code or a missing
        // output file becomes a FormatException, which the calling handler shows as a message.
        await process.WaitForExitAsync();
        if (process.ExitCode != 0 || !File.Exists(outputPath)) throw new FormatException("This MP3 or M4A file could not be converted to Morse audio.");
        return outputPath;
    }

    private void MorseClear_Click(object? sender, RoutedEventArgs e)
    {
        MorseInputTextBox.Clear();
        MorseOutputTextBox.Clear();
    }


    /// <summary>
    /// Settings are reapplied before the overlay opens, so it shows current values, and status text
    /// left from an earlier update action is hidden.
    /// </summary>
    private void VersionBadge_Click(object? sender, RoutedEventArgs e)
    {
        ApplySettingsToUi();
        VersionUpdateStatusText.IsVisible = false;
        VersionOverlay.IsVisible = true;
    }

    private void CloseVersionOverlay_Click(object? sender, RoutedEventArgs e)
    {
        VersionOverlay.IsVisible = false;
    }

    /// <summary>
    /// An authenticated session is reused: the editors are reloaded and the login form is skipped.
    /// Otherwise the login form is reset to empty fields with focus on the username.
    /// </summary>
    private void OpenAdmin_Click(object? sender, RoutedEventArgs e)
    {
        VersionOverlay.IsVisible = false;
        AdminOverlay.IsVisible = true;
        AdminSaveStatusText.IsVisible = false;

        if (_isAdminAuthenticated)
        {
            LoadAdminEditors();
            AdminSignedInAsText.Text = $"Signed in as {_currentAdminUsername}";
            AdminLoginPanel.IsVisible = false;
            AdminSettingsPanel.IsVisible = true;
        }
        else
        {
            AdminLoginPanel.IsVisible = true;
            AdminSettingsPanel.IsVisible = false;
            AdminLoginErrorText.IsVisible = false;
            AdminUsernameTextBox.Clear();
            AdminPasswordTextBox.Clear();
            AdminUsernameTextBox.Focus();
        }
    }

    /// <summary>
    /// Closing the overlay clears the typed credentials but leaves _isAdminAuthenticated set, so
    /// reopening Admin goes straight to the settings panel until the user logs out.
    /// </summary>
    private void CloseAdminOverlay_Click(object? sender, RoutedEventArgs e)
    {
        AdminOverlay.IsVisible = false;
        AdminLoginErrorText.IsVisible = false;
        AdminSaveStatusText.IsVisible = false;
        AdminUsernameTextBox.Clear();
        AdminPasswordTextBox.Clear();
    }

    private void AdminLogin_Click(object? sender, RoutedEventArgs e)
    {
        TryAdminLogin();
    }

    /// <summary>
    /// Enter submits the login, and marking the event handled stops the key from being processed
    /// any further.
    /// </summary>
    private void AdminPasswordTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            TryAdminLogin();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Only the username is trimmed; the password is passed exactly as typed. A null account means
    /// the login failed. In that case only the password is cleared, so the user can retry without
    /// typing the username again.
    /// </summary>
    private void TryAdminLogin()
    {
        var account = AdminAccountService.Authenticate((AdminUsernameTextBox.Text ?? "").Trim(), AdminPasswordTextBox.Text ?? "");
        if (account is null)
        {
            AdminLoginErrorText.Text = "Incorrect username or password, or this account is disabled.";
            AdminLoginErrorText.IsVisible = true;
            AdminPasswordTextBox.Clear();
            AdminPasswordTextBox.Focus();
            return;
        }
        _isAdminAuthenticated = true;
        // The username is taken from the returned account rather than from the text box. Later
        // case-insensitive comparisons against the current account use this value.
        _currentAdminUsername = account.Username;
        AdminLoginErrorText.IsVisible = false;
        AdminUsernameTextBox.Clear();
        AdminPasswordTextBox.Clear();
        AdminSignedInAsText.Text = $"Signed in as {account.Username}";
        LoadAdminEditors();
        AdminLoginPanel.IsVisible = false;
        AdminSettingsPanel.IsVisible = true;
    }

    /// <summary>
    /// Clears both session fields and hides both status texts, so nothing from the signed-in
    /// session stays visible on the login form.
    /// </summary>
    private void AdminLogout_Click(object? sender, RoutedEventArgs e)
    {
        _isAdminAuthenticated = false;
        _currentAdminUsername = null;
        AdminSettingsPanel.IsVisible = false;
        AdminLoginPanel.IsVisible = true;
        AdminSaveStatusText.IsVisible = false;
        AdminAccountStatusText.IsVisible = false;
        AdminUsernameTextBox.Clear();
        AdminPasswordTextBox.Clear();
        AdminUsernameTextBox.Focus();
    }

    private void NewAdminConfirmPasswordTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            CreateAdminAccount();
            e.Handled = true;
        }
    }

    private void CreateAdminAccount_Click(object? sender, RoutedEventArgs e)
    {
        CreateAdminAccount();
    }

    /// <summary>
    /// A password mismatch throws into the same catch as service errors, so every failure appears
    /// in the red account status.
    /// </summary>
    private void CreateAdminAccount()
    {
        try
        {
            if ((NewAdminPasswordTextBox.Text ?? "") != (NewAdminConfirmPasswordTextBox.Text ?? ""))
                throw new InvalidOperationException("The two passwords do not match.");
            AdminAccountService.CreateAccount(NewAdminUsernameTextBox.Text ?? "", NewAdminPasswordTextBox.Text ?? "");
            // The raw username goes to CreateAccount, but the success message uses a trimmed copy.
            // That copy is taken before the text boxes are cleared.
            string created = (NewAdminUsernameTextBox.Text ?? "").Trim();
            NewAdminUsernameTextBox.Clear();
            NewAdminPasswordTextBox.Clear();
            NewAdminConfirmPasswordTextBox.Clear();
            RefreshAdminAccounts();
            ShowAdminAccountStatus($"Account '{created}' created.", true);
        }
        catch (Exception exception)
        {
            ShowAdminAccountStatus(exception.Message, false);
        }
    }

    /// <summary>
    /// Rebuilds the account list from scratch on each call, with one bordered row per account
    /// returned by the service. Each button's Tag holds the username, which the toggle and delete
    /// handlers read back.
    /// </summary>
    private void RefreshAdminAccounts()
    {
        AdminAccountsPanel.Children.Clear();
        var accounts = AdminAccountService.GetAccounts();
        var enabledCount = accounts.Count(a => a.IsEnabled);
        foreach (var account in accounts)
        {
            bool isCurrent = string.Equals(account.Username, _currentAdminUsername, StringComparison.OrdinalIgnoreCase);
            // The signed-in account can never be changed, and an enabled account can be changed
            // only while more than one account is enabled. For example, with A current and
            // enabled, B enabled and C disabled, enabledCount is 2: B and C get active buttons and
            // A does not. If only one account is enabled, its buttons are disabled.
            bool canChange = !isCurrent && (!account.IsEnabled || enabledCount > 1);
            // The columns are star-sized details, the toggle in column 1, a 10-pixel gap, and
            // delete in column 3, matching the SetColumn calls below.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto,10,Auto"), VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center };
            var details = new StackPanel { Spacing = 2 };
            details.Children.Add(new TextBlock { Text = account.Username, FontWeight = FontWeight.SemiBold, FontSize = 14 });
            details.Children.Add(new TextBlock { Text = $"{(account.IsEnabled ? "ENABLED" : "DISABLED")}  •  Created {account.CreatedAt.ToLocalTime():dd MMM yyyy, HH:mm}{(isCurrent ? "  •  current account" : "")}", Foreground = new SolidColorBrush(Color.Parse(account.IsEnabled ? "#5CF2A7" : "#FF9CAA")), FontSize = 11 });
            grid.Children.Add(details);

            var toggle = new Button { Content = account.IsEnabled ? "Disable" : "Enable", IsEnabled = canChange, Tag = account.Username, MinWidth = 88 };
            toggle.Click += ToggleAdminAccount_Click;
            Grid.SetColumn(toggle, 1);
            grid.Children.Add(toggle);

            var delete = new Button { Content = "Delete", IsEnabled = canChange, Tag = account.Username, MinWidth = 82 };
            delete.Classes.Add("danger");
            delete.Click += DeleteAdminAccount_Click;
            Grid.SetColumn(delete, 3);
            grid.Children.Add(delete);

            AdminAccountsPanel.Children.Add(new Border
            {
                Background = new SolidColorBrush(Color.Parse("#0A1626")),
                BorderBrush = new SolidColorBrush(Color.Parse("#203A58")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(13),
                Padding = new Thickness(13, 10),
                Child = grid
            });
        }
    }

    /// <summary>
    /// Reads the account's current state from the service instead of trusting the button label,
    /// then sets the opposite. The message is built from the old state, so an account that was
    /// enabled is reported as "disabled". Usernames are matched without regard to letter case.
    /// </summary>
    private void ToggleAdminAccount_Click(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: string username }) return;
        try
        {
            var account = AdminAccountService.GetAccounts().FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase))
                          ?? throw new InvalidOperationException("Admin account not found.");
            AdminAccountService.SetEnabled(username, !account.IsEnabled);
            RefreshAdminAccounts();
            ShowAdminAccountStatus($"Account '{username}' {(account.IsEnabled ? "disabled" : "enabled")}.", true);
        }
        catch (Exception exception)
        {
            ShowAdminAccountStatus(exception.Message, false);
        }
    }

    /// <summary>
    /// The signed-in account is rejected before the confirmation dialog, so the user is never asked
    /// to confirm a delete that would be refused.
    /// </summary>
    private async void DeleteAdminAccount_Click(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: string username }) return;
        if (string.Equals(username, _currentAdminUsername, StringComparison.OrdinalIgnoreCase))
        {
            ShowAdminAccountStatus("You cannot delete the account you are currently signed in with.", false);
            return;
        }
        if (!await ConfirmAsync($"Delete the admin account '{username}'?")) return;
        try
        {
            AdminAccountService.DeleteAccount(username);
            RefreshAdminAccounts();
            ShowAdminAccountStatus($"Account '{username}' deleted.", true);
        }
        catch (Exception exception)
        {
            ShowAdminAccountStatus(exception.Message, false);
        }
    }

    /// <summary>
    /// Green marks success and pink marks failure, the same colors used for account state in the
    /// list.
    /// </summary>
    private void ShowAdminAccountStatus(string message, bool success)
    {
        AdminAccountStatusText.Text = message;
        AdminAccountStatusText.Foreground = new SolidColorBrush(Color.Parse(success ? "#5CF2A7" : "#FF9CAA"));
        AdminAccountStatusText.IsVisible = true;
    }

    /// <summary>
    /// Each field falls back to its default text through CleanOrDefault. All fields are written to
    /// _settings before Save. If Save throws, the UI and editors are not refreshed. Reloading the
    /// editors afterwards makes them show the values actually stored, defaults included.
    /// </summary>
    private void AdminSave_Click(object? sender, RoutedEventArgs e)
    {
        RunSafely(() =>
        {
            _settings.VersionText = CleanOrDefault(AdminVersionTextBox.Text, "v1.4.0");
            _settings.ReleaseDate = CleanOrDefault(AdminReleaseDateTextBox.Text, "14 August 2026");
            _settings.ReleaseDetails = CleanOrDefault(AdminReleaseDetailsTextBox.Text, "Cipher Studio is a lightweight encryption workspace for Playfair Cipher and Morse Code, developed by Fenlafen.");
            _settings.PatchNotes = CleanOrDefault(AdminPatchNotesTextBox.Text, "No patch notes have been added for this release.");
            _settings.AppTitle = CleanOrDefault(AdminTitleTextBox.Text, "CIPHER STUDIO");
            _settings.Subtitle = CleanOrDefault(AdminSubtitleTextBox.Text, "Playfair cipher + Morse code encoder / decoder");
            _settings.FooterText = CleanOrDefault(AdminFooterTextBox.Text, "Cipher Studio is developed by Fenlafen — Jordan Hale");

            SettingsService.Save(_settings);
            ApplySettingsToUi();
            LoadAdminEditors();
            ShowAdminStatus("Saved");
        });
    }

    /// <summary>
    /// Replaces the in-memory settings with the stored ones without asking, so unsaved editor
    /// changes are lost.
    /// </summary>
    private void AdminReload_Click(object? sender, RoutedEventArgs e)
    {
        _settings = SettingsService.Load();
        ApplySettingsToUi();
        LoadAdminEditors();
        ShowAdminStatus("Reloaded");
    }

    /// <summary>
    /// Resets only after confirmation. The prompt states that admin accounts are not touched.
    /// </summary>
    private async void AdminReset_Click(object? sender, RoutedEventArgs e)
    {
        bool confirmed = await ConfirmAsync("Reset release information, application text and update settings to defaults? Admin accounts will not be changed.");
        if (!confirmed) return;

        _settings = SettingsService.Reset();
        ApplySettingsToUi();
        LoadAdminEditors();
        ShowAdminStatus("Defaults restored");
    }

    private void ShowAdminStatus(string message)
    {
        AdminSaveStatusText.Text = message;
        AdminSaveStatusText.IsVisible = true;
    }

    /// <summary>
    /// This button opens the downloads location through UpdateService; it does not call
    /// CheckForUpdatesAsync. The result is shown in green on success or pink with the exception
    /// message on failure.
    /// </summary>
    private void CheckForUpdates_Click(object? sender, RoutedEventArgs e)
    {
        try
        {
            UpdateService.OpenDownloadsFolder();
            VersionUpdateStatusText.Text = "Update downloads opened in your browser. Choose the macOS or Windows folder.";
            VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#5CF2A7"));
            VersionUpdateStatusText.IsVisible = true;
        }
        catch (Exception exception)
        {
            VersionUpdateStatusText.Text = $"Could not open update downloads: {exception.Message}";
            VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#FF9CAA"));
            VersionUpdateStatusText.IsVisible = true;
        }
    }

    /// <summary>
    /// showUpToDateMessage controls the "checking" and "up to date" texts, and showErrors controls
    /// the missing-source and failure texts. With both false, the call is silent unless a newer
    /// version is found. A null manifest ends the check without any message.
    /// </summary>
    private async Task CheckForUpdatesAsync(bool showUpToDateMessage, bool showErrors)
    {
        if (string.IsNullOrWhiteSpace(_settings.UpdateManifestUrl))
        {
            if (showErrors)
            {
                VersionUpdateStatusText.Text = "No update source is configured yet. Open Admin and add a public update manifest URL.";
                VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#8FA2BA"));
                VersionUpdateStatusText.IsVisible = true;
            }
            return;
        }

        try
        {
            if (showUpToDateMessage)
            {
                VersionUpdateStatusText.Text = "Checking for updates…";
                VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#8FA2BA"));
                VersionUpdateStatusText.IsVisible = true;
            }

            UpdateManifest? manifest = await UpdateService.CheckAsync(_settings.UpdateManifestUrl);
            if (manifest is null) return;

            // A newer manifest is stored in _pendingUpdate for InstallUpdate_Click, and the
            // version overlay is hidden so that the update overlay is the one in view.
            if (UpdateService.IsNewer(manifest))
            {
                _pendingUpdate = manifest;
                ShowUpdateOverlay(manifest);
                VersionOverlay.IsVisible = false;
            }
            else if (showUpToDateMessage)
            {
                VersionUpdateStatusText.Text = $"You're up to date. Installed version: {FormatInstalledVersion()}.";
                VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#5CF2A7"));
                VersionUpdateStatusText.IsVisible = true;
            }
        }
        catch (Exception exception)
        {
            if (showErrors)
            {
                VersionUpdateStatusText.Text = "Update check failed: " + exception.Message;
                VersionUpdateStatusText.Foreground = new SolidColorBrush(Color.Parse("#FF9CAA"));
                VersionUpdateStatusText.IsVisible = true;
            }
        }
    }

    /// <summary>
    /// Resets the progress display and re-enables both buttons, so a failed earlier install attempt
    /// leaves nothing behind. Missing manifest fields fall back to fixed text.
    /// </summary>
    private void ShowUpdateOverlay(UpdateManifest manifest)
    {
        UpdateVersionText.Text = CleanOrDefault(manifest.Version, "New version");
        UpdateReleaseDateText.Text = CleanOrDefault(manifest.ReleaseDate, "Release date not provided");
        UpdateDetailsText.Text = CleanOrDefault(manifest.Details, "A newer version of Cipher Studio is available.");
        UpdatePatchNotesText.Text = CleanOrDefault(manifest.PatchNotes, "No patch notes were provided.");
        UpdateProgressBar.Value = 0;
        UpdateProgressBar.IsVisible = false;
        UpdateProgressText.IsVisible = false;
        InstallUpdateButton.IsEnabled = true;
        UpdateLaterButton.IsEnabled = true;
        UpdateOverlay.IsVisible = true;
    }

    private async void InstallUpdate_Click(object? sender, RoutedEventArgs e)
    {
        // _isInstallingUpdate blocks a second start while a download is running, and both buttons
        // are disabled for the same reason.
        if (_pendingUpdate is null || _isInstallingUpdate) return;

        _isInstallingUpdate = true;
        InstallUpdateButton.IsEnabled = false;
        UpdateLaterButton.IsEnabled = false;
        UpdateProgressBar.Value = 0;
        UpdateProgressBar.IsVisible = true;
        UpdateProgressText.Text = "Downloading update…";
        UpdateProgressText.IsVisible = true;

        // Progress<int> is created on the UI thread, so its callback runs there and can update the
        // controls directly. The value is shown as a percentage.
        var progress = new Progress<int>(value =>
        {
            UpdateProgressBar.Value = value;
            UpdateProgressText.Text = $"Downloading update… {value}%";
        });

        try
        {
            string installerPath = await UpdateService.DownloadInstallerAsync(_pendingUpdate, progress);
            UpdateProgressText.Text = OperatingSystem.IsMacOS()
                ? "Download complete. Opening the macOS package…"
                : "Download complete. Starting installer…";
            // The window closes only after the installer has been launched. On failure, the
            // buttons and the flag are restored so the user can retry or postpone.
            UpdateService.LaunchInstaller(installerPath);
            Close();
        }
        catch (Exception exception)
        {
            UpdateProgressText.Text = "Update failed: " + exception.Message;
            InstallUpdateButton.IsEnabled = true;
            UpdateLaterButton.IsEnabled = true;
            _isInstallingUpdate = false;
        }
    }

}

/*
 * Event handlers for one part of the main window: encrypting single files, listing removable
 * drives, creating and unlocking folder vaults, security keys and recovery codes, a local Profile
 * Vault, and Playfair plus other classic ciphers. Most handlers follow the same path: read text
 * boxes, check the input, ask for a destination with StorageProvider, then pass the service call
 * and the status update to RunSafely as one lambda. Because the status text is set after the
 * service call inside that lambda, success text appears only when the call returns normally. The
 * Profile Vault handlers share the fields _openProfileVault and _openProfileMasterPassword, which
 * are set by create or open and required before saving or importing.
 */
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CipherStudio.Services;
using CipherStudio.Core;

namespace CipherStudio.CrossPlatform;

public partial class MainWindow : Window
{
  /// <summary>
  /// Of the three cipher panels named here, only MoreCiphersPanel is left visible.
  /// </summary>
  private void ShowMoreCiphers()
  {
    PlayfairPanel.IsVisible = false;
    MoreCiphersPanel.IsVisible = true;
    MorsePanel.IsVisible = false;
  }

  /// <summary>
  /// Contains is checked first so "primary" is added at most once; when disabling, Remove is called
  /// whether or not the class is present.
  /// </summary>
  private static void SetPrimaryClass(Button button, bool enabled)
  {
    if (enabled && !button.Classes.Contains("primary")) button.Classes.Add("primary");
    else if (!enabled) button.Classes.Remove("primary");
  }

  // ───────── FILE SAFE ─────────
  private async void ChooseFile_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // With AllowMultiple false the picker yields at most one file; on cancel FirstOrDefault gives
    // null, the path stays null and nothing changes.
    var file = (await StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions { Title = "Choose a file", AllowMultiple = false })).FirstOrDefault();
    var path = file?.Path.LocalPath;
    if (!string.IsNullOrWhiteSpace(path)) { FilePathTextBox.Text = path; FileEncryptionStatusText.Text = "Ready. Cipher Studio will create a separate encrypted or decrypted copy."; }
  }

  private async void EncryptFile_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // Checking path and password before opening the save dialog keeps the user from picking a
    // destination that could not be used.
    if (!TryGetFileRequest(out var path, out var password)) return;
    // The suggested name keeps the full original name, so "report.pdf" becomes
    // "report.pdf.csfile".
    var destinationFile = await StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions
    {
      Title = "Save encrypted copy",
      SuggestedFileName = Path.GetFileName(path) + ".csfile",
      DefaultExtension = "csfile",
      FileTypeChoices = [new Avalonia.Platform.Storage.FilePickerFileType("Cipher Studio encrypted file") { Patterns = ["*.csfile"] }]
    });
    var destination = destinationFile?.Path.LocalPath;
    // A cancelled save dialog gives a null path and the handler stops without changing the status.
    if (string.IsNullOrEmpty(destination)) return;
    RunSafely(() => { FileEncryptionService.Encrypt(path, destination, password); FileEncryptionStatusText.Text = "Encrypted copy saved to " + destination; });
  }

  private async void DecryptFile_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    if (!TryGetFileRequest(out var path, out var password)) return;
    // Only the last extension is stripped, so "report.pdf.csfile" suggests "report.pdf" and a name
    // with no extension is kept as is.
    var suggested = Path.GetFileNameWithoutExtension(path);
    var destinationFile = await StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions
    {
      Title = "Save decrypted copy",
      SuggestedFileName = suggested
    });
    var destination = destinationFile?.Path.LocalPath;
    if (string.IsNullOrEmpty(destination)) return;
    RunSafely(() => { FileEncryptionService.Decrypt(path, destination, password); FileEncryptionStatusText.Text = "Decrypted copy saved to " + destination; });
  }

  /// <summary>
  /// Both out values are always assigned, with null text turned into "", even when false is
  /// returned. The path is only checked for being blank, not for existing. The password rule counts
  /// characters, spaces included: seven characters fail, eight pass.
  /// </summary>
  private bool TryGetFileRequest(out string path, out string password)
  {
    path = FilePathTextBox.Text ?? ""; password = FilePasswordTextBox.Text ?? "";
    if (string.IsNullOrWhiteSpace(path)) { FileEncryptionStatusText.Text = "Choose a file first."; return false; }
    if (password.Length < 8) { FileEncryptionStatusText.Text = "Use a password of at least 8 characters."; return false; }
    return true;
  }

  private void RefreshVolumes_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => RefreshVolumes();

  private void RefreshVolumes()
  {
    // This null check lets the method run harmlessly when the combo box field is not set.
    if (VolumeComboBox is null) return;
    VolumeComboBox.Items.Clear();
    // IsReady is tested before the label and sizes are read, because DriveInfo throws for those
    // properties on a drive that is not ready. Only drives reported as Removable are kept.
    var drives = DriveInfo.GetDrives()
      .Where(drive => drive.IsReady && drive.DriveType == DriveType.Removable)
      .Select(drive => $"{drive.Name} — {drive.VolumeLabel} ({FormatBytes(drive.TotalSize)} total, {FormatBytes(drive.AvailableFreeSpace)} available)")
      .ToList();
    foreach (var volume in drives) VolumeComboBox.Items.Add(volume);
    // The first drive is preselected; with no drives, -1 leaves the selection empty.
    VolumeComboBox.SelectedIndex = drives.Count > 0 ? 0 : -1;
    VolumeStatusText.Text = drives.Count == 0 ? "No removable volumes found. Connect a USB drive and select Refresh volumes." : $"{drives.Count} removable volume(s) detected. Startup and internal system volumes are not listed.";
  }

  /// <summary>
  /// The threshold is 1 GiB (1024³ bytes). Example: 16,000,000,000 bytes gives "14.9 GB";
  /// 500,000,000 bytes is 476.8 MiB and prints as "477 MB".
  /// </summary>
  private static string FormatBytes(long bytes) => bytes >= 1024L * 1024 * 1024 ? $"{bytes / 1024.0 / 1024 / 1024:0.0} GB" : $"{bytes / 1024.0 / 1024:0} MB";

  private async void ChooseVaultSource_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    var folder = (await StorageProvider.OpenFolderPickerAsync(new Avalonia.Platform.Storage.FolderPickerOpenOptions { Title = "Choose a folder to encrypt", AllowMultiple = false })).FirstOrDefault();
    var path = folder?.Path.LocalPath;
    if (!string.IsNullOrWhiteSpace(path)) VaultSourceTextBox.Text = path;
  }

  private async void CreateVault_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // Directory.Exists rejects a blank entry, a missing folder and a path that names a file.
    var source = VaultSourceTextBox.Text ?? ""; var password = VaultPasswordTextBox.Text ?? "";
    if (!Directory.Exists(source)) { VolumeStatusText.Text = "Choose a folder to place in the vault first."; return; }
    if (password.Length < 8) { VolumeStatusText.Text = "Use a vault password of at least 8 characters."; return; }
    var destinationFile = await StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions
    {
      Title = "Save Cipher Studio vault",
      SuggestedFileName = Path.GetFileName(Path.TrimEndingDirectorySeparator(source)) + ".csvault",
      DefaultExtension = "csvault",
      FileTypeChoices = [new Avalonia.Platform.Storage.FilePickerFileType("Cipher Studio vault") { Patterns = ["*.csvault"] }]
    });
    var destination = destinationFile?.Path.LocalPath;
    if (string.IsNullOrEmpty(destination)) return;
    RunSafely(() => { VaultService.Create(source, destination, password); VolumeStatusText.Text = "Vault created at " + destination; });
  }

  /// <summary>
  /// The source text box doubles as the vault path: an existing file ending in .csvault (any case)
  /// is used directly, anything else leads to a file picker.
  /// </summary>
  private async void UnlockVault_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    var password = VaultPasswordTextBox.Text ?? "";
    // The password is checked before any dialog opens; fewer than eight characters stops here.
    if (password.Length < 8) { VolumeStatusText.Text = "Enter the vault password first."; return; }
    var vaultPath = VaultSourceTextBox.Text ?? "";
    if (!vaultPath.EndsWith(".csvault", StringComparison.OrdinalIgnoreCase) || !File.Exists(vaultPath))
    {
      var selectedVault = (await StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
      {
        Title = "Choose a Cipher Studio vault",
        AllowMultiple = false,
        FileTypeFilter = [new Avalonia.Platform.Storage.FilePickerFileType("Cipher Studio vault") { Patterns = ["*.csvault"] }]
      })).FirstOrDefault();
      vaultPath = selectedVault?.Path.LocalPath ?? "";
      if (string.IsNullOrWhiteSpace(vaultPath)) return;
      // The chosen vault path is written back so the next unlock can skip the picker.
      VaultSourceTextBox.Text = vaultPath;
    }
    var folder = (await StorageProvider.OpenFolderPickerAsync(new Avalonia.Platform.Storage.FolderPickerOpenOptions { Title = "Choose an empty folder for unlocked files", AllowMultiple = false })).FirstOrDefault();
    var destination = folder?.Path.LocalPath ?? "";
    if (string.IsNullOrWhiteSpace(destination)) return;
    // If Unlock throws, the status line after it in the lambda is not reached.
    RunSafely(() => { VaultService.Unlock(vaultPath, destination, password); VolumeStatusText.Text = "Vault unlocked to " + destination; });
  }

  // ───────── SECURITY KEYS ─────────
  private async void ChooseUsbKeyLocation_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    var folder = (await StorageProvider.OpenFolderPickerAsync(new Avalonia.Platform.Storage.FolderPickerOpenOptions { Title = "Choose the root folder of your removable USB drive", AllowMultiple = false })).FirstOrDefault();
    var path = folder?.Path.LocalPath;
    if (!string.IsNullOrWhiteSpace(path)) UsbKeyPathTextBox.Text = path;
  }

  private void CreateUsbKey_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // A missing path throws inside the lambda, so it takes the same route as failures raised by
    // CreateUsbKey.
    RunSafely(() =>
    {
      var path = UsbKeyPathTextBox.Text ?? "";
      if (string.IsNullOrWhiteSpace(path)) throw new InvalidOperationException("Choose the root folder of a dedicated USB drive first.");
      var descriptor = SecurityKeyService.CreateUsbKey(path, UsbKeyLabelTextBox.Text ?? "");
      // The green colour is set only on success; a failure leaves the colour unchanged here.
      SecurityKeyStatusText.Foreground = new SolidColorBrush(Avalonia.Media.Color.Parse("#5CF2A7"));
      SecurityKeyStatusText.Text = descriptor.Label + " created. Keep this USB key safe and do not alter its Cipher Studio key file.";
    });
  }

  private async void GenerateRecoveryCode_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // The code is kept only in the text box and the clipboard call; no field holds it.
    var code = SecurityKeyService.GenerateRecoveryCode();
    RecoveryCodeTextBox.Text = code;
    RecoveryCodeTextBox.IsVisible = true;
    await CopyIfPresentAsync(code);
    SecurityKeyStatusText.Foreground = new SolidColorBrush(Avalonia.Media.Color.Parse("#FFCC72"));
    SecurityKeyStatusText.Text = "Recovery code created and copied once. Print or store it offline; Cipher Studio does not save it.";
  }

  private async void DetectFido2Key_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // Green is used when at least one device is found, amber when none; any exception shows its
    // message in a pink tone.
    try
    {
      var devices = await Fido2DeviceService.FindDevicesAsync();
      SecurityKeyStatusText.Foreground = new SolidColorBrush(Avalonia.Media.Color.Parse(devices.Count > 0 ? "#5CF2A7" : "#FFCC72"));
      // Device entries are joined with ", " into a single status line.
      SecurityKeyStatusText.Text = devices.Count > 0 ? "FIDO2 Hardware Security Key detected: " + string.Join(", ", devices) : "No FIDO2 Hardware Security Key detected. Insert the key and try again.";
    }
    catch (Exception ex)
    {
      SecurityKeyStatusText.Foreground = new SolidColorBrush(Avalonia.Media.Color.Parse("#FF9CAA"));
      SecurityKeyStatusText.Text = ex.Message;
    }
  }

  private void CreateProfileAccount_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() =>
    {
      // The fields are assigned only after Create returns, so a failing Create leaves any
      // previously open vault and password in place.
      _openProfileVault = ProfileVaultService.Create(ProfileUsernameTextBox.Text ?? "", ProfileMasterPasswordTextBox.Text ?? "");
      // The raw text is stored and may be null; the save and import paths treat null or empty as
      // not open.
      _openProfileMasterPassword = ProfileMasterPasswordTextBox.Text;
      ProfileEntriesArea.IsVisible = true;
      RefreshProfileItems();
      ProfileVaultStatusText.Text = "Local encrypted Profile Vault created.";
    });
  }

  private void OpenProfileAccount_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() =>
    {
      // Open follows the same order as create: fields are set only after Open returns, then the
      // list is rebuilt.
      _openProfileVault = ProfileVaultService.Open(ProfileUsernameTextBox.Text ?? "", ProfileMasterPasswordTextBox.Text ?? "");
      _openProfileMasterPassword = ProfileMasterPasswordTextBox.Text;
      ProfileEntriesArea.IsVisible = true;
      RefreshProfileItems();
      ProfileVaultStatusText.Text = $"Profile Vault opened ({_openProfileVault.Items.Count} saved item(s)).";
    });
  }

  private void SaveProfileEntry_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() =>
    {
      // Both the vault and its stored master password must be present before an entry can be
      // saved.
      if (_openProfileVault is null || string.IsNullOrEmpty(_openProfileMasterPassword)) throw new InvalidOperationException("Create or open your Profile Vault first.");
      // Only the title is trimmed; username, secret and notes are kept exactly as typed.
      var title = (ProfileItemTitleTextBox.Text ?? "").Trim();
      var item = new ProfileVaultItem { Title = title, Username = ProfileItemUsernameTextBox.Text ?? "", Secret = ProfileItemSecretTextBox.Text ?? "", Notes = ProfileItemNotesTextBox.Text ?? "" };
      // Validation runs before Add, so an item that fails it never enters the in-memory list.
      ProfileVaultService.ValidateItem(item);
      _openProfileVault.Items.Add(item);
      // If saving fails the new item is removed again so the list matches what was last saved, and
      // the exception is rethrown for RunSafely to report.
      try { ProfileVaultService.Save(_openProfileVault, _openProfileMasterPassword); }
      catch { _openProfileVault.Items.Remove(item); throw; }
      // Inputs are cleared only after a successful save, so a failed save leaves the typed values
      // for another try.
      ProfileItemTitleTextBox.Clear(); ProfileItemUsernameTextBox.Clear(); ProfileItemSecretTextBox.Clear(); ProfileItemNotesTextBox.Clear();
      RefreshProfileItems();
      ProfileVaultStatusText.Text = $"Encrypted entry saved ({_openProfileVault.Items.Count} total).";
    });
  }

  private async void ImportPasswordsCsv_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // The vault check comes before the file picker so no file is chosen for a vault that is not
    // open.
    if (_openProfileVault is null || string.IsNullOrEmpty(_openProfileMasterPassword))
    {
      ShowMessage("Create or open your Profile Vault before importing passwords.");
      return;
    }
    var file = (await StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
    {
      Title = "Choose password export CSV",
      AllowMultiple = false,
      FileTypeFilter = [new Avalonia.Platform.Storage.FilePickerFileType("Password CSV") { Patterns = ["*.csv"] }]
    })).FirstOrDefault();
    var path = file?.Path.LocalPath;
    if (string.IsNullOrWhiteSpace(path)) return;
    try
    {
      var items = PasswordCsvImportService.Read(path);
      // The count shown is every row read from the CSV, before validation, so the number saved can
      // be lower.
      if (!await ConfirmAsync($"Import {items.Count} password entries into your encrypted Profile Vault?")) return;
      var accepted = 0;
      foreach (var item in items)
      {
        // Rows that fail validation with ArgumentException are skipped silently; accepted counts
        // only rows that were added.
        try { ProfileVaultService.ValidateItem(item); _openProfileVault.Items.Add(item); accepted++; }
        catch (ArgumentException) { }
      }
      try { ProfileVaultService.Save(_openProfileVault, _openProfileMasterPassword); }
      catch { _openProfileVault.Items.RemoveRange(_openProfileVault.Items.Count - accepted, accepted); throw; }
      RefreshProfileItems();
      // The CSV is removed only after the save succeeded, the checkbox is ticked and a second
      // confirmation is answered yes.
      var deleteSource = DeleteImportedCsvCheckBox.IsChecked == true;
      if (deleteSource) deleteSource = await ConfirmAsync("Move the unencrypted CSV '" + Path.GetFileName(path) + "' to Trash now?");
      if (deleteSource) MoveToTrash(path);
      // The plural ending follows the count: 1 gives "entry", 0 or 2 give "entries".
      ProfileVaultStatusText.Text = $"Saved {accepted} imported password entr{(accepted == 1 ? "y" : "ies")} securely.";
    }
    catch (Exception ex) { ShowMessage(ex.Message); }
  }

  private static void MoveToTrash(string path)
  {
    // Outside macOS the file is deleted with File.Delete and does not go to any trash.
    if (!OperatingSystem.IsMacOS()) { File.Delete(path); return; }
    var trash = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".Trash");
    var destination = Path.Combine(trash, Path.GetFileName(path));
    // On a name clash in ~/.Trash a local timestamp is added, so "export.csv" becomes
    // "export-<yyyyMMddHHmmss>.csv".
    if (File.Exists(destination)) destination = Path.Combine(trash, $"{Path.GetFileNameWithoutExtension(path)}-{DateTime.Now:yyyyMMddHHmmss}{Path.GetExtension(path)}");
    File.Move(path, destination);
  }

  /// <summary>
  /// The list is rebuilt from scratch on each call; a missing or empty vault shows a single
  /// placeholder line.
  /// </summary>
  private void RefreshProfileItems()
  {
    ProfileItemsPanel.Children.Clear();
    if (_openProfileVault is null || _openProfileVault.Items.Count == 0)
    {
      ProfileItemsPanel.Children.Add(new TextBlock { Text = "No saved items yet.", Foreground = new SolidColorBrush(Avalonia.Media.Color.Parse("#8FA2BA")) });
      return;
    }
    foreach (var item in _openProfileVault.Items)
    {
      ProfileItemsPanel.Children.Add(new Border
      {
        Background = new SolidColorBrush(Avalonia.Media.Color.Parse("#081522")),
        BorderBrush = new SolidColorBrush(Avalonia.Media.Color.Parse("#203A58")),
        BorderThickness = new Avalonia.Thickness(1),
        CornerRadius = new Avalonia.CornerRadius(10),
        Padding = new Avalonia.Thickness(10, 7),
        Child = new TextBlock { Text = string.IsNullOrWhiteSpace(item.Username) ? item.Title : item.Title + "  ·  " + item.Username, FontWeight = Avalonia.Media.FontWeight.SemiBold }
      });
    }
  }

  private void PlayfairEncrypt_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() =>
    {
      var keyword = RequireKeyword();
      // UseReversiblePlayfair chooses between the reversible and classic encoders; both receive
      // the trimmed keyword.
      PlayfairOutputTextBox.Text = UseReversiblePlayfair ? PlayfairCipher.EncryptReversible(PlayfairInputTextBox.Text ?? "", keyword) : PlayfairCipher.EncryptClassic(PlayfairInputTextBox.Text ?? "", keyword);
    });
  }

  private void PlayfairDecrypt_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() =>
    {
      var keyword = RequireKeyword();
      // The same flag chooses the decoder, so text should be decrypted with the same mode it was
      // encrypted with.
      PlayfairOutputTextBox.Text = UseReversiblePlayfair ? PlayfairCipher.DecryptReversible(PlayfairInputTextBox.Text ?? "", keyword) : PlayfairCipher.DecryptClassic(PlayfairInputTextBox.Text ?? "", keyword, true);
    });
  }

  /// <summary>
  /// The keyword is trimmed and a blank one throws, which the calling RunSafely lambdas report
  /// instead of writing output.
  /// </summary>
  private string RequireKeyword()
  {
    var keyword = (PlayfairKeywordTextBox.Text ?? "").Trim();
    if (string.IsNullOrWhiteSpace(keyword)) throw new InvalidOperationException("Enter a Playfair keyword first.");
    return keyword;
  }

  private void PlayfairSwap_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // The swap copies values as they are, so a null output becomes a null input.
    var input = PlayfairInputTextBox.Text;
    PlayfairInputTextBox.Text = PlayfairOutputTextBox.Text;
    PlayfairOutputTextBox.Text = input;
  }

  private async void PlayfairCopy_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => await CopyIfPresentAsync(PlayfairOutputTextBox.Text ?? "");

  private void PlayfairClear_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    PlayfairInputTextBox.Clear();
    PlayfairOutputTextBox.Clear();
  }

  private void AdditionalCipherSelectionChanged(object? sender, SelectionChangedEventArgs e) => UpdateAdditionalCipherDetails();

  private void UpdateAdditionalCipherDetails()
  {
    // This null check lets the method run harmlessly when the combo box field is not set.
    if (AdditionalCipherComboBox is null) return;
    // Indexes 0 to 5 map to the six classic ciphers; every other index, including -1 for no
    // selection, falls to the AES-256-GCM entry.
    var (difficulty, guide, label, defaultValue, enabled) = AdditionalCipherComboBox.SelectedIndex switch
    {
      0 => ("EASY — Caesar", "Try all 26 shifts; the original text is usually easy to spot.", "Shift", "3", true),
      1 => ("MEDIUM — Vigenère", "A keyword is required to decode it. Repeating patterns can expose weak keys.", "Keyword", "LEMON", true),
      2 => ("MEDIUM — Rail Fence", "The same number of rails is needed to rebuild the zigzag pattern.", "Rails", "3", true),
      3 => ("EASY — Atbash", "It uses a fixed reversed alphabet, so the same operation decrypts it.", "Key", "No key required", false),
      4 => ("MEDIUM — Affine", "Both numeric keys are required; use A,B such as 5,8.", "Keys A,B", "5,8", true),
      5 => ("EASY — Bacon's", "Read every five A/B characters as one letter. No password is used.", "Key", "No key required", false),
      _ => ("HARD — AES-256-GCM", "Only the exact password can decrypt it. There is no password recovery.", "Password", "", true)
    };
    AdditionalCipherDifficultyText.Text = difficulty;
    AdditionalCipherGuideText.Text = guide;
    AdditionalCipherParameterLabel.Text = label;
    // Each selection change overwrites the parameter box with the default, discarding any value
    // the user typed.
    AdditionalCipherParameterTextBox.Text = defaultValue;
    // The parameter box is disabled for Atbash and Bacon's, whose entries set enabled to false.
    AdditionalCipherParameterTextBox.IsEnabled = enabled;
  }

  private void AdditionalCipherEncrypt_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // false selects encryption and true decryption in TransformAdditionalCipher; its result
    // replaces the output only if no exception is thrown.
    RunSafely(() => { AdditionalCipherOutputTextBox.Text = TransformAdditionalCipher(false); });
  }

  private void AdditionalCipherDecrypt_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    RunSafely(() => { AdditionalCipherOutputTextBox.Text = TransformAdditionalCipher(true); });
  }

  private void AdditionalCipherSwap_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // As with the Playfair swap, input and output trade places unchanged, nulls included.
    var input = AdditionalCipherInputTextBox.Text;
    AdditionalCipherInputTextBox.Text = AdditionalCipherOutputTextBox.Text;
    AdditionalCipherOutputTextBox.Text = input;
  }

  private async void AdditionalCipherCopy_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => await CopyIfPresentAsync(AdditionalCipherOutputTextBox.Text ?? "");

  private void AdditionalCipherClear_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    AdditionalCipherInputTextBox.Clear();
    AdditionalCipherOutputTextBox.Clear();
  }

}

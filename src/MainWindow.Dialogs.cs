using System;
using System.Threading.Tasks;
using Avalonia.Interactivity;
using CipherStudio.Services;

namespace CipherStudio.CrossPlatform;

/// <summary>
/// The window's messages and confirmations, shown in DialogOverlay the way the other overlays are.
/// </summary>
public partial class MainWindow
{
    private TaskCompletionSource<bool>? _dialogAnswer;

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        _ = CheckForUpdatesAsync(false, false);
    }

    private void RunSafely(Action action)
    {
        try { action(); }
        catch (Exception exception) { ShowMessage(exception.Message); }
    }

    private void ShowMessage(string message) => ShowDialog(message, false);

    private Task<bool> ConfirmAsync(string message)
    {
        ShowDialog(message, true);
        _dialogAnswer = new TaskCompletionSource<bool>();
        return _dialogAnswer.Task;
    }

    private void ShowDialog(string message, bool askYesNo)
    {
        // A dialog replaced before it was answered counts as declined.
        _dialogAnswer?.TrySetResult(false);
        _dialogAnswer = null;
        DialogMessageText.Text = message;
        DialogYesButton.IsVisible = DialogNoButton.IsVisible = askYesNo;
        DialogOkButton.IsVisible = !askYesNo;
        DialogOverlay.IsVisible = true;
    }

    private void DialogAnswer_Click(object? sender, RoutedEventArgs e)
    {
        // The answer is taken before it is given, because the awaiting code may ask a next question at once.
        var answer = _dialogAnswer;
        _dialogAnswer = null;
        DialogOverlay.IsVisible = false;
        answer?.TrySetResult(sender == DialogYesButton);
    }

    private async Task CopyIfPresentAsync(string text)
    {
        if (!string.IsNullOrEmpty(text) && Clipboard is not null) await Clipboard.SetTextAsync(text);
    }

    private static string FormatInstalledVersion() => "v" + UpdateService.InstalledVersion;

    private void UpdateLater_Click(object? sender, RoutedEventArgs e) => UpdateOverlay.IsVisible = false;
}

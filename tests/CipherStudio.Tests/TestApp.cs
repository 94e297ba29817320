using System;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using CipherStudio.CrossPlatform;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(CipherStudio.Tests.TestApp))]
// The application data folder is an environment variable, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CipherStudio.Tests;

/// <summary>
/// Runs the program's App headless and drives its MainWindow as a user would.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>Points the application data folder at a new empty folder; returns its CipherStudio folder.</summary>
    public static string NewDataFolder()
    {
        var root = Directory.CreateTempSubdirectory("cipherstudio-tests").FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
        return DataFolder = Path.Combine(root, "CipherStudio");
    }

    public static string DataFolder { get; private set; } = "";

    public static MainWindow OpenWindow(bool newDataFolder = true)
    {
        if (newDataFolder) NewDataFolder();
        var window = new MainWindow();
        window.Show();
        return window;
    }

    public static T Get<T>(this Window window, string name) where T : Control =>
        window.FindControl<T>(name) ?? throw new InvalidOperationException("No control named " + name);

    public static string? Text(this Window window, string name) => window.Get<Control>(name) switch
    {
        TextBox box => box.Text,
        TextBlock block => block.Text,
        var other => throw new InvalidOperationException(name + " is a " + other.GetType().Name)
    };

    public static void Type(this Window window, string name, string text) => window.Get<TextBox>(name).Text = text;

    /// <summary>
    /// Clicks the named button, or the button with this caption inside the named control, then lets
    /// the window finish its work.
    /// </summary>
    public static void Click(this Window window, string name, string? caption = null)
    {
        var button = caption is null ? window.Get<Button>(name)
            : window.Get<Control>(name).GetLogicalDescendants().OfType<Button>().First(button => button.Content as string == caption);
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>The message on screen, which the OK button then closes.</summary>
    public static string? TakeMessage(this Window window)
    {
        Assert.True(window.Get<Control>("DialogOverlay").IsVisible);
        var message = window.Text("DialogMessageText");
        window.Click(window.Get<Button>("DialogOkButton").IsVisible ? "DialogOkButton" : "DialogNoButton");
        return message;
    }
}

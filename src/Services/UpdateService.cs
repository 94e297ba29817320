using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CipherStudio.Services;

/// <summary>Reads the update manifest, downloads this platform's installer and opens it.</summary>
public static class UpdateService
{
    private static readonly HttpClient Http = new();

    public static Task<UpdateManifest?> CheckAsync(string manifestUrl) =>
        Http.GetFromJsonAsync<UpdateManifest>(manifestUrl.Trim(), new JsonSerializerOptions(JsonSerializerDefaults.Web));

    /// <summary>Compares the manifest's version ("v1.5.0" or "1.5") with this program's own version.</summary>
    public static bool IsNewer(UpdateManifest manifest)
    {
        if (!Version.TryParse(manifest.Version.Trim().TrimStart('v', 'V'), out var offered)) return false;
        return new Version(offered.Major, offered.Minor, Math.Max(offered.Build, 0)) > InstalledVersion;
    }

    /// <summary>This program's own version as major.minor.build, which the window shows too.</summary>
    internal static Version InstalledVersion
    {
        get
        {
            var version = typeof(UpdateService).Assembly.GetName().Version!;
            return new Version(version.Major, version.Minor, version.Build);
        }
    }

    public static async Task<string> DownloadInstallerAsync(UpdateManifest manifest, IProgress<int> progress)
    {
        var url = OperatingSystem.IsMacOS() ? manifest.MacOSInstallerUrl : manifest.WindowsInstallerUrl;
        if (string.IsNullOrWhiteSpace(url)) throw new InvalidOperationException("The update manifest has no installer for this platform.");
        var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
        using var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? 0;
        await using var source = await response.Content.ReadAsStreamAsync();
        await using var target = File.Create(path);
        var buffer = new byte[81920];
        long done = 0;
        int read;
        while ((read = await source.ReadAsync(buffer)) > 0)
        {
            await target.WriteAsync(buffer.AsMemory(0, read));
            done += read;
            if (total > 0) progress.Report((int)(done * 100 / total));
        }
        progress.Report(100);
        return path;
    }

    public static void LaunchInstaller(string path) => Open(path);

    /// <summary>Opens in the browser the folder that holds the manifest, with the macOS and Windows folders.</summary>
    public static void OpenDownloadsFolder()
    {
        var url = SettingsService.Load().UpdateManifestUrl;
        if (string.IsNullOrWhiteSpace(url)) throw new InvalidOperationException("No update manifest address is set. Open Admin and add one.");
        Open(new Uri(new Uri(url.Trim()), ".").AbsoluteUri);
    }

    // On Linux .NET hands a file that is not executable, or a web address, to xdg-open.
    private static void Open(string target) => Process.Start(new ProcessStartInfo(target) { UseShellExecute = true })?.Dispose();
}

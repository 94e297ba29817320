using System;

namespace CipherStudio.Services;

/// <summary>Placeholder until issue #8: only the members the window calls.</summary>
public static class UpdateService
{
    public static System.Threading.Tasks.Task<UpdateManifest?> CheckAsync(string manifestUrl) => throw new NotImplementedException("UpdateService is filled by issue #8.");
    public static bool IsNewer(UpdateManifest manifest) => throw new NotImplementedException("UpdateService is filled by issue #8.");
    public static System.Threading.Tasks.Task<string> DownloadInstallerAsync(UpdateManifest manifest, System.IProgress<int> progress) => throw new NotImplementedException("UpdateService is filled by issue #8.");
    public static void LaunchInstaller(string path) => throw new NotImplementedException("UpdateService is filled by issue #8.");
    public static void OpenDownloadsFolder() => throw new NotImplementedException("UpdateService is filled by issue #8.");
}

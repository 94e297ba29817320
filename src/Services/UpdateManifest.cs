namespace CipherStudio.Services;

/// <summary>The published update manifest, read from JSON with camelCase names.</summary>
public class UpdateManifest
{
    public string Version { get; set; } = "";
    public string ReleaseDate { get; set; } = "";
    public string Details { get; set; } = "";
    public string PatchNotes { get; set; } = "";
    public string MacOSInstallerUrl { get; set; } = "";
    public string WindowsInstallerUrl { get; set; } = "";
}

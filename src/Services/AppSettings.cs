namespace CipherStudio.Services;

/// <summary>
/// The release and application texts shown by the window, and the update manifest address. The
/// initial values are the defaults that Reset restores; no value is ever null.
/// </summary>
public class AppSettings
{
    public string VersionText { get; set => field = value ?? ""; } = "v1.4.0";
    public string ReleaseDate { get; set => field = value ?? ""; } = "14 August 2026";
    public string ReleaseDetails { get; set => field = value ?? ""; } = "Cipher Studio is a lightweight encryption workspace for Playfair Cipher and Morse Code, developed by Fenlafen.";
    public string PatchNotes { get; set => field = value ?? ""; } = "No patch notes have been added for this release.";
    public string AppTitle { get; set => field = value ?? ""; } = "CIPHER STUDIO";
    public string Subtitle { get; set => field = value ?? ""; } = "Playfair cipher + Morse code encoder / decoder";
    public string FooterText { get; set => field = value ?? ""; } = "Cipher Studio is developed by Fenlafen — Jordan Hale";
    public string UpdateManifestUrl { get; set => field = value ?? ""; } = "";
}

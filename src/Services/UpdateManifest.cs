namespace CipherStudio.Services;

public class UpdateManifest
{
    public string Version { get; set; } = "";
    public string ReleaseDate { get; set; } = "";
    public string Details { get; set; } = "";
    public string PatchNotes { get; set; } = "";
}

/*
 * Stores AppSettings as indented JSON in settings.json inside a CipherStudio folder under the
 * roaming application data folder. DataPath builds that location for any file name and creates the
 * folder on each call, so callers can write straight away.
 */
using System;
using System.IO;
using System.Text.Json;

namespace CipherStudio.Services;

/// <summary>
/// Keeps AppSettings as settings.json in the user's application data folder, where every other
/// Cipher Studio file is saved too.
/// </summary>
public static class SettingsService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    internal static string DataPath(string fileName)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "CipherStudio");
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, fileName);
    }

    public static AppSettings Load()
    {
        var path = DataPath("settings.json");
        // A missing file, or JSON that deserializes to null, yields fresh defaults.
        return File.Exists(path) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path)) ?? new AppSettings() : new AppSettings();
    }

    public static void Save(AppSettings settings) => File.WriteAllText(DataPath("settings.json"), JsonSerializer.Serialize(settings, JsonOptions));

    /// <summary>
    /// Writes the defaults to disk before returning them, so the file and the caller hold the same
    /// values.
    /// </summary>
    public static AppSettings Reset()
    {
        var defaults = new AppSettings();
        Save(defaults);
        return defaults;
    }
}

using System;
using System.IO;
using System.Text.Json;

namespace Franck.Shared;

public static class JsonSettingsFile
{
    // A folder named after the program under the user's application-data folder; on Linux that
    // folder follows XDG_CONFIG_HOME.
    public static string DefaultPath(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name, "settings.json");

    public static void Save<T>(string path, T settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(settings));
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Text.Json;

using Microsoft.Win32;

namespace Franck.Shared;

/// <summary>
/// Moves the settings of the old program, kept in the registry, to the JSON settings file.
/// </summary>
public static class LegacySettingsMigration
{
    public static T Load<T>(string path, Func<T?> readOldSettings, Action deleteOldSettings) where T : class, new()
    {
        if (File.Exists(path))
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? new T();
        }

        var oldSettings = readOldSettings();
        if (oldSettings is null)
        {
            return new T();
        }

        // The old values are deleted only once they stand in the file.
        JsonSettingsFile.Save(path, oldSettings);
        deleteOldSettings();
        return oldSettings;
    }

    public static RegistryKey? OpenOldRegistryKey(string name) => Registry.CurrentUser.OpenSubKey(OldKeyPath(name));

    public static void DeleteOldRegistryKey(string name) => Registry.CurrentUser.DeleteSubKeyTree(OldKeyPath(name));

    // The old program may have stored numbers as text.
    public static int ReadInt(RegistryKey key, string valueName, int defaultValue) => int.TryParse(Convert.ToString(key.GetValue(valueName), CultureInfo.InvariantCulture), out var value) ? value : defaultValue;

    public static string ReadString(RegistryKey key, string valueName, string defaultValue) => Convert.ToString(key.GetValue(valueName, defaultValue), CultureInfo.InvariantCulture) ?? defaultValue;

    private static string OldKeyPath(string name) => $@"Software\{name}";
}

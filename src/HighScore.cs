/*
 * Keeps a ten-place high-score table in a JSON settings file, with a migration helper given a
 * reader for the old registry values. Loading yields ten entries, filling gaps with defaults.
 * Saving reloads the whole settings object so values such as the last update check are written
 * back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Franck.Shared;

namespace PhotoMemory;

public sealed record HighScoreEntry(int Score, string Name, int Level);

public sealed class PhotoMemorySettings
{
    private const string OldRegistryKeyName = "PhotoMemory";
    private static readonly int[] DefaultScores =
    [
        100,
        90,
        80,
        70,
        60,
        50,
        40,
        30,
        20,
        10,
    ];

    public List<HighScoreEntry> HighScores { get; set; } = DefaultHighScores();
    public DateTime? LastUpdateCheck { get; set; }

    public static string SettingsFile => JsonSettingsFile.DefaultPath(OldRegistryKeyName);

    public static PhotoMemorySettings Load()
    {
        var settings = LegacySettingsMigration.Load(SettingsFile, ReadOldSettings, () => LegacySettingsMigration.DeleteOldRegistryKey(OldRegistryKeyName));
        var scores = settings.HighScores ?? [];
        // Pads or trims the table to ten places. A missing or null entry takes its position's
        // default, and extra entries are dropped. For example, a file with three entries gets 70,
        // 60 and so on down to 10 for places four to ten, each named "..." at level 1.
        settings.HighScores = Enumerable.Range(0, 10).Select(index => index < scores.Count && scores[index] is { } entry ? entry : new HighScoreEntry(DefaultScores[index], "...", 1)).ToList();
        return settings;
    }

    public void Save() => JsonSettingsFile.Save(SettingsFile, this);

    private static List<HighScoreEntry> DefaultHighScores() => DefaultScores.Select(score => new HighScoreEntry(score, "...", 1)).ToList();

    private static PhotoMemorySettings? ReadOldSettings()
    {
        using var key = LegacySettingsMigration.OpenOldRegistryKey(OldRegistryKeyName);
        if (key is null)
        {
            return null;
        }

        // Registry value names combine place and field. For example, 3.1, 3.2 and 3.3 hold third
        // place's score, name and level, and absent values fall back to that place's defaults.
        return new PhotoMemorySettings
        {
            HighScores = Enumerable.Range(1, 10).Select(place => new HighScoreEntry(
                LegacySettingsMigration.ReadInt(key, $"{place}.1", DefaultScores[place - 1]),
                LegacySettingsMigration.ReadString(key, $"{place}.2", "..."),
                LegacySettingsMigration.ReadInt(key, $"{place}.3", 1)))
                .ToList(),
        };
    }
}

public static class HighScoreStore
{
    public static List<HighScoreEntry> Load() => PhotoMemorySettings.Load().HighScores;

    public static void Save(IReadOnlyList<HighScoreEntry> entries)
    {
        var settings = PhotoMemorySettings.Load();
        // Entries are stored in the caller's order and only the first ten are kept, since the
        // displayed rank comes from position.
        settings.HighScores = entries.Take(10).ToList();
        settings.Save();
    }
}

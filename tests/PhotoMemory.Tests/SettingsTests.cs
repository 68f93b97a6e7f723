/*
 * Checks that high scores and the last-update-check date survive saving and reloading through the
 * settings file, and that old settings move into that file before they are deleted. The
 * constructor points XDG_CONFIG_HOME at a new temporary folder, so each test works on its own
 * settings file, and Dispose deletes that folder. The assertions pin down what the settings and
 * high-score types must do: give ten entries on load, fill missing or null places with defaults,
 * keep ten on save and leave other settings alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

using Franck.Shared;
using Xunit;

namespace PhotoMemory.Tests;

/// <summary>
/// The settings file under a temporary XDG_CONFIG_HOME. The registry exists only on Windows, so
/// each test puts a settings file in place before the program's first Load.
/// </summary>
public sealed class SettingsTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a new, uniquely named folder.
    /// </summary>
    private readonly string _configFolder = Directory.CreateTempSubdirectory().FullName;

    public SettingsTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configFolder);

    public void Dispose() => Directory.Delete(_configFolder, true);

    [Fact]
    public void SavedHighScoreComesBack()
    {
        new PhotoMemorySettings().Save();
        var scores = HighScoreStore.Load();
        // The insert and the removal together keep ten entries, with the new one at index 2.
        scores.Insert(2, new HighScoreEntry(85, "Anna", 3));
        scores.RemoveAt(scores.Count - 1);

        HighScoreStore.Save(scores);

        var loaded = HighScoreStore.Load();
        Assert.Equal(new HighScoreEntry(85, "Anna", 3), loaded[2]);
        Assert.Equal(10, loaded.Count);
        // Shows that the file lies under the temporary folder and not in the user's real settings.
        Assert.StartsWith(_configFolder, PhotoMemorySettings.SettingsFile);
    }

    [Fact]
    public void MissingScoresArePaddedWithDefaults()
    {
        new PhotoMemorySettings { HighScores = [new(500, "A", 4), new(400, "B", 3), new(300, "C", 2)] }.Save();

        var scores = HighScoreStore.Load();

        // The three saved scores come first, and places four to ten get the default scores 70 down
        // to 10.
        Assert.Equal([500, 400, 300, 70, 60, 50, 40, 30, 20, 10], scores.Select(entry => entry.Score));
        Assert.Equal("...", scores[3].Name);

        // A null entry counts as missing, so index 1 expects the default second-place entry with
        // score 90.
        new PhotoMemorySettings { HighScores = [new(500, "A", 4), null!, new(300, "C", 2)] }.Save();

        Assert.Equal(new HighScoreEntry(90, "...", 1), HighScoreStore.Load()[1]);
    }

    [Fact]
    public void HighScoreSaveKeepsTenAndTheLastUpdateCheck()
    {
        new PhotoMemorySettings().Save();
        var settings = PhotoMemorySettings.Load();
        settings.LastUpdateCheck = new DateTime(2026, 12, 1);
        settings.Save();

        // Twelve entries score 999 down to 988; keeping the first ten leaves 990 as the last.
        HighScoreStore.Save(Enumerable.Range(1, 12).Select(place => new HighScoreEntry(1000 - place, $"Speler {place}", 1)).ToList());

        // Load always gives ten, so the cut is read from the file itself.
        using var file = JsonDocument.Parse(File.ReadAllText(PhotoMemorySettings.SettingsFile));
        Assert.Equal(10, file.RootElement.GetProperty("HighScores").GetArrayLength());
        var loaded = PhotoMemorySettings.Load();
        Assert.Equal(990, loaded.HighScores[^1].Score);
        // Saving high scores must not overwrite the other settings in the file.
        Assert.Equal(new DateTime(2026, 12, 1), loaded.LastUpdateCheck);
    }

    [Fact]
    public void OldSettingsMoveToTheFileBeforeTheyAreDeleted()
    {
        var path = PhotoMemorySettings.SettingsFile;
        var old = new PhotoMemorySettings { HighScores = [new(777, "Oud", 9)] };
        var deletedAfterSave = new List<bool>();

        // With no file and no old values, defaults come back, and neither a file nor a deletion
        // follows.
        var defaults = LegacySettingsMigration.Load<PhotoMemorySettings>(path, () => null, () => deletedAfterSave.Add(false));
        Assert.Equal(100, defaults.HighScores[0].Score);
        Assert.False(File.Exists(path));

        // The delete callback records whether the file already exists at the moment of deletion.
        var first = LegacySettingsMigration.Load(path, () => old, () => deletedAfterSave.Add(File.Exists(path)));
        // Now that the file exists, the old-values reader must not run; it throws if it does.
        var second = LegacySettingsMigration.Load<PhotoMemorySettings>(path, () => throw new InvalidOperationException("old values read again"), () => deletedAfterSave.Add(false));

        Assert.Same(old, first);
        // A single true shows that deletion ran once and only after the file was written.
        Assert.Equal([true], deletedAfterSave);
        Assert.Equal(new HighScoreEntry(777, "Oud", 9), second.HighScores.Single());
    }
}

/*
 * Downloads the newest version string from the program's web page and, when it sorts after the
 * running version, offers to open that page. The manual check reports both failures and an
 * up-to-date result. The startup check waits seven days between checks and stays silent unless a
 * newer version exists. The caller's callback stores the check date only after a download
 * succeeds, so a failed fetch leaves the next startup free to try again.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace Ixsavik.Shared;

/// <summary>
/// Compares the program's version with the newest one, read from version.txt on the program's page.
/// </summary>
public static class UpdateCheck
{
    /// <summary>
    /// One client is shared by every check in this class.
    /// </summary>
    private static readonly HttpClient Client = new();

    public static async Task CheckNowAsync(Window owner, string appName, string currentVersion, Action<DateTime> saveLastCheck)
    {
        string newestVersion;
        try
        {
            newestVersion = await ReadNewestVersionAsync(appName, saveLastCheck);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            MessageBox.Show(owner, $"Controleren op updates is mislukt:\n\n{exception.Message}", appName, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (!OfferNewerVersion(owner, appName, currentVersion, newestVersion))
        {
            MessageBox.Show(owner, $"Je hebt de nieuwste versie van {appName}.", appName, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    public static async Task CheckAtStartupAsync(Window owner, string appName, string currentVersion, DateTime? lastCheck, Action<DateTime> saveLastCheck)
    {
        // Checks at most once a week, and speaks only of a newer version.
        if (lastCheck is { } last && DateTime.Today - last.Date < TimeSpan.FromDays(7))
        {
            // Comparing Date values drops the time of day, so a check six days back returns here
            // and one seven days back goes on.
            return;
        }

        string newestVersion;
        try
        {
            newestVersion = await ReadNewestVersionAsync(appName, saveLastCheck);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            // At startup, network errors and timeouts pass without a message.
            return;
        }

        OfferNewerVersion(owner, appName, currentVersion, newestVersion);
    }

    private static async Task<string> ReadNewestVersionAsync(string appName, Action<DateTime> saveLastCheck)
    {
        var newestVersion = (await Client.GetStringAsync(AppWebsite.SoftwarePageUrl(appName) + "version.txt")).Trim();
        // This is reached only after GetStringAsync succeeded, so a failed download does not push
        // back the next check.
        saveLastCheck(DateTime.Today);
        return newestVersion;
    }

    /// <summary>
    /// Returns true whenever the fetched version is newer, whether or not the user opens the site.
    /// An equal string compares as 0 and returns false, so the same version counts as current.
    /// </summary>
    private static bool OfferNewerVersion(Window owner, string appName, string currentVersion, string newestVersion)
    {
        // Versions are dates written yyyy-MM-dd, so the later string is the newer version.
        if (string.CompareOrdinal(newestVersion, currentVersion) <= 0)
        {
            return false;
        }

        if (MessageBox.Show(owner, $"Er is een nieuwe versie van {appName}: {newestVersion}.\n\nWil je de website openen?", appName, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
        {
            HyperlinkUtilities.OpenLink(AppWebsite.SoftwarePageUrl(appName));
        }

        return true;
    }
}

using System.Diagnostics;

namespace Ixsavik.Shared;

public static class HyperlinkUtilities
{
    // UseShellExecute hands the address to the default browser.
    public static void OpenLink(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
}

namespace Ixsavik.Shared;

public static class AppWebsite
{
    // A placeholder: the maker's real address is not in the code.
    private const string BaseAddress = "https://www.example.com/";

    // "Photo Memory" gives https://www.example.com/photo-memory/.
    public static string SoftwarePageUrl(string appName) => $"{BaseAddress}{appName.ToLowerInvariant().Replace(' ', '-')}/";
}

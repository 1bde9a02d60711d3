/*
 * Rewrites a URL whose server part matches a configured source server so that it points at a
 * target server, and returns any other URL unchanged. Rules come from one app setting as
 * ';'-separated "source=>target" entries. Entries that cannot be parsed are dropped without error.
 * Resolve tries the rules in configuration order and uses the first one that matches.
 */
namespace Dalvator;

public static class ProductUrl
{
    private const string ServerUrlReplacementsSettingName = "ServerUrlReplacements";
    /// <summary>
    /// Read once by the static initializer; later changes to the setting are not seen.
    /// </summary>
    private static readonly IReadOnlyList<ServerUrlReplacement> serverUrlReplacements = LoadServerUrlReplacements();

    public static string Resolve(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            throw new ArgumentException("URL is empty.", nameof(url));

        foreach (var replacement in serverUrlReplacements)
        {
            var resolvedUrl = replacement.TryResolve(url);
            if (resolvedUrl != null)
                return resolvedUrl;
        }

        return url;
    }

    private static IReadOnlyList<ServerUrlReplacement> LoadServerUrlReplacements()
    {
        var replacements = System.Configuration.ConfigurationManager.AppSettings[ServerUrlReplacementsSettingName];
        if (string.IsNullOrWhiteSpace(replacements))
            return Array.Empty<ServerUrlReplacement>();

        var result = new List<ServerUrlReplacement>();
        foreach (var item in replacements.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var replacement = ParseServerUrlReplacement(item);
            if (replacement != null)
                result.Add(replacement);
        }

        return result;
    }

    private static ServerUrlReplacement? ParseServerUrlReplacement(string value)
    {
        // An entry with no "=>" or more than one gives a part count other than two and is skipped.
        var parts = value.Split(new[] { "=>" }, StringSplitOptions.None);
        if (parts.Length != 2)
            return null;

        var sourceServerUrl = ParseServerUrl(parts[0]);
        var targetServerUrl = ParseServerUrl(parts[1]);

        if (sourceServerUrl == null || targetServerUrl == null)
            return null;

        return new ServerUrlReplacement(sourceServerUrl, targetServerUrl);
    }

    private static string? ParseServerUrl(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        if (!Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri))
            return null;

        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            return null;

        if (!string.IsNullOrEmpty(uri.UserInfo))
            return null;

        if (uri.AbsolutePath != "/")
            return null;

        if (!string.IsNullOrEmpty(uri.Query))
            return null;

        if (!string.IsNullOrEmpty(uri.Fragment))
            return null;

        // The result has scheme, host and any port, and no trailing slash, which is the prefix
        // TryResolve compares against.
        return uri.GetLeftPart(UriPartial.Authority);
    }

    private sealed class ServerUrlReplacement
    {
        private readonly string sourceServerUrl;
        private readonly string targetServerUrl;

        public ServerUrlReplacement(string sourceServerUrl, string targetServerUrl)
        {
            this.sourceServerUrl = sourceServerUrl;
            this.targetServerUrl = targetServerUrl;
        }

        public string? TryResolve(string url)
        {
            // The prefix match ignores case, and the target text replaces the matched part.
            if (!url.StartsWith(sourceServerUrl, StringComparison.OrdinalIgnoreCase))
                return null;

            if (!HasServerUrlBoundary(url, sourceServerUrl.Length))
                return null;

            return targetServerUrl + url.Substring(sourceServerUrl.Length);
        }

        private static bool HasServerUrlBoundary(string url, int index)
        {
            // An exact match with nothing after the server counts as a boundary.
            if (index == url.Length)
                return true;

            return url[index] is '/' or '?' or '#';
        }
    }
}

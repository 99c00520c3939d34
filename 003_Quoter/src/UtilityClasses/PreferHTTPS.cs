/*
 * Upgrades an http URL to https when a HEAD request to the same host over https succeeds, and
 * otherwise returns the URL it was given. Null or empty input gives null, https input is returned
 * unchanged, and other schemes pass through untouched. Any exception also falls back to the
 * original URL.
 */
using System.Net.Http;

namespace Quoter.UtilityClasses;

internal static class PreferHTTPS
{
    internal static async Task<string?> TryUseHTTPS(string? url)
    {
        if (string.IsNullOrEmpty(url)) return null;
        if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return url;
        try
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                // Replace with https
                string httpsurl = url.Remove(0, 7);
                httpsurl = httpsurl.Insert(0, "https://");

                // Test if HTTPS connection succeeds
                Uri uri = new Uri(httpsurl);
                using (HttpClient client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Head, uri.Scheme + "://" + uri.Host);
                    var response = await client.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        return httpsurl;
                    }
                }
            }
        }
        catch
        {
            return url;
        }

        return url;
    }
}

/*
 * Copies an HTTP GET response body into a stream the caller supplies, 64 KB at a time, reporting
 * progress after each chunk. The HttpClient and the destination stream stay with the caller. The
 * response and the body stream are disposed here, and the cancellation token is passed to every
 * network and write call.
 */
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Quoter.UtilityClasses;

/// <summary>
/// A very quick http transfer helper class which reads from source stream and writes to destination stream. Reporting its progress as a percentage (0-100) as it goes
/// </summary>
public class HttpClientDownloadWithProgress(HttpClient httpClient)
{
    private HttpClient _httpClient = httpClient;

    public async Task DownloadStreamAsync(string requestUri, Stream destinationStream, CancellationToken cancellationToken, IProgress<double>? progress = null)
    {
        // ResponseHeadersRead returns as soon as the headers arrive, so the body is read in chunks
        // below rather than buffered in memory first.
        using (var response = await _httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
        {
            // A non-success status throws HttpRequestException before anything is written to the
            // destination.
            response.EnsureSuccessStatusCode();

            var contentLength = response.Content.Headers.ContentLength;

            using (var downloadStream = await response.Content.ReadAsStreamAsync(cancellationToken))
            {
                long totalBytesRead = 0;
                var buffer = new byte[65536]; // 64 KB buffer
                int bytesRead;

                while ((bytesRead = await downloadStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await destinationStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                    totalBytesRead += bytesRead;

                    if (contentLength.HasValue && progress is not null)
                    {
                        // Example: 32,768 of 131,072 bytes read gives 25. When the response has no
                        // Content-Length, nothing is reported at all.
                        var percentage = ((double)totalBytesRead / contentLength.Value) * 100;
                        progress.Report(percentage);
                    }
                }
            }
        }
    }
}

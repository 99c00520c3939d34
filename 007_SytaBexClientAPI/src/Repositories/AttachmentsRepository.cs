/*
 * Reaches the attachment endpoints through RepositoryBase and the shared web service. Record calls
 * use the base helpers. Upload and Download instead use PostContent and GetResponse, which return
 * raw responses, so these methods check the status, throw what FromHttpResponse builds and dispose
 * the response themselves. Upload streams the caller's data through ProgressStreamContent, which
 * copies it in fixed-size chunks and reports progress after each one.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Utility;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// Attachment records under "attachments"; the file bytes go up and down separately from the
    /// record, by attachment id.
    /// </summary>
    public class AttachmentsRepository : RepositoryBase<Attachment>, IGet<Attachment>, ICreate<Attachment>, IUpdate<Attachment>, IDelete<Attachment>
    {
        /// <summary>
        /// The size of each read during upload, so progress is reported at most once per this many
        /// bytes.
        /// </summary>
        private const int UploadChunkSize = 81920;

        public AttachmentsRepository(IWebService webService) : base(webService, "attachments")
        {
        }

        public async Task<Attachment> Get(int id)
        {
            return await GetAsync(id);
        }

        public async Task<Attachment> Create(Attachment model)
        {
            return await PostAsync<Attachment>(model);
        }

        public async Task<Attachment> Update(Attachment model)
        {
            return await PostAsync<Attachment>(model, $"{model.idAttachment}");
        }

        public async Task Delete(int id)
        {
            await DeleteAsync(id);
        }

        /// <summary>
        /// Sends the stream as the attachment's file and returns the record the server updated
        /// (length, hash). The stream is read to its end and disposed.
        /// </summary>
        public async Task<Attachment> Upload(int id, Stream stream, CancellationToken cancellationToken, ProgressDelegate progress = null)
        {
            // The caller's stream is disposed here even when the post fails.
            using (stream)
            using (var content = new ProgressStreamContent(stream, progress))
            {
                var response = await WebService.PostContent($"{BaseResourcePath}/{id}/upload", cancellationToken, content);
                if (!response.IsSuccessStatusCode)
                    throw APICommunicationException.FromHttpResponse(response);

                // Only a successful response is disposed here; a failed one is handed on inside
                // the exception.
                using (response)
                    return await WebService.GetResponseContentAs<Attachment>(response);
            }
        }

        /// <summary>
        /// The returned stream is fully buffered, so its Length is known; the caller disposes it.
        /// </summary>
        public async Task<Stream> Download(int id, CancellationToken cancellationToken = default)
        {
            var response = await WebService.GetResponse($"{BaseResourcePath}/{id}/download", cancellationToken);
            if (!response.IsSuccessStatusCode)
                throw APICommunicationException.FromHttpResponse(response);

            var buffer = new MemoryStream();
            // The whole body is copied into memory before returning, so a file costs its full size
            // in RAM. The response is then disposed and the buffer rewound to 0 so the caller
            // reads from the first byte.
            await response.Content.CopyToAsync(buffer, cancellationToken);
            response.Dispose();
            buffer.Position = 0;
            return buffer;
        }

        /// <summary>
        /// The configuration workbook kept for a quote product; NotFoundException when there is
        /// none.
        /// </summary>
        public async Task<Attachment> GetConfigWorkbookForProduct(int idQuoteProduct)
        {
            // This goes through Get, so when the repository holds a caching web service the
            // workbook can come from the cache, unlike Download.
            return await WebService.Get<Attachment>($"{BaseResourcePath}/config/{idQuoteProduct}");
        }

        private class ProgressStreamContent : HttpContent
        {
            private readonly Stream stream;
            private readonly ProgressDelegate progress;

            public ProgressStreamContent(Stream stream, ProgressDelegate progress)
            {
                this.stream = stream;
                this.progress = progress;
                Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            }

            protected override async Task SerializeToStreamAsync(Stream target, System.Net.TransportContext context)
            {
                // -1 marks an unknown total when the stream cannot seek.
                var expected = stream.CanSeek ? stream.Length : -1;
                var buffer = new byte[UploadChunkSize];
                long total = 0;
                int read;
                // Reading starts at the stream's current position and is never rewound, so this
                // content can be sent only once. For 200000 seekable bytes read in full chunks,
                // progress gets (81920, 81920, 200000), then (81920, 163840, 200000), then (36160,
                // 200000, 200000).
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read);
                    total += read;
                    progress?.Invoke(read, total, expected);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // With a seekable stream, its full length becomes the Content-Length. Otherwise no
                // length is given and the body is sent chunked under HTTP/1.1.
                length = stream.CanSeek ? stream.Length : -1;
                return stream.CanSeek;
            }
        }
    }
}

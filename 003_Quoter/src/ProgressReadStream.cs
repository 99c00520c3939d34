/*
 * Wraps another stream for reading only and counts the bytes each read returns. After each read it
 * reports a percentage to the progress sink. Writing, seeking and setting the length all throw
 * NotSupportedException.
 */
namespace Quoter
{
    /// <summary>
    /// A read-only stream over a download that reports the percentage read so far (0-100) to
    /// progress, when the total length is known.
    /// </summary>
    public class ProgressReadStream : Stream
    {
        private readonly Stream m_Inner;
        private readonly IProgress<double> m_Progress;
        /// <summary>
        /// When this is null, zero or negative, bytes are still counted but no progress is
        /// reported.
        /// </summary>
        private readonly long? m_TotalLength;
        private long m_BytesRead;

        public ProgressReadStream(Stream inner, IProgress<double> progress, long? totalLength)
        {
            m_Inner = inner;
            m_Progress = progress;
            m_TotalLength = totalLength;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        /// <summary>
        /// Uses the given total when there is one; otherwise it asks the inner stream, which may
        /// throw if that stream cannot seek.
        /// </summary>
        public override long Length => m_TotalLength ?? m_Inner.Length;

        public override long Position
        {
            // Returns the number of bytes read through this wrapper, not the inner stream's own
            // position.
            get => m_BytesRead;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = m_Inner.Read(buffer, offset, count);
            Report(read);
            return read;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            int read = await m_Inner.ReadAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
            Report(read);
            return read;
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            int read = await m_Inner.ReadAsync(buffer, cancellationToken).ConfigureAwait(false);
            Report(read);
            return read;
        }

        private void Report(int read)
        {
            m_BytesRead += read;
            // The percentage is bytes read times 100, divided by the total. With a total of 2000
            // and 500 bytes read, it reports 25. If the inner stream delivers more bytes than the
            // total, the value is capped at 100. The greater-than-zero check also avoids dividing
            // by zero.
            if (m_Progress != null && m_TotalLength.GetValueOrDefault() > 0)
                m_Progress.Report(Math.Min(100d, m_BytesRead * 100d / m_TotalLength.Value));
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            // The wrapper owns the inner stream, so disposing the wrapper also disposes the
            // download.
            if (disposing)
                m_Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}

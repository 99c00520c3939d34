using System.IO;

namespace Quoter.MCP;

/// <summary>
/// Holds the PDF stream of the currently-open quote, shared between the UI and
/// the MCP server so that page-rendering tools can access it without requiring
/// the caller to pass the stream explicitly.
/// </summary>
internal static class McpSessionState {
	private static readonly object _lock = new();
	private static MemoryStream? _currentPdfStream;

	/// <summary>
	/// The lock guards only the reference swap; a stream handed out by the getter may be disposed
	/// by a later set.
	/// </summary>
	internal static MemoryStream? CurrentPdfStream {
		get {
			lock (_lock) {
				return _currentPdfStream;
			}
		}
		set {
			lock (_lock) {
				// Setting a new stream disposes the previous one, so this class owns whatever
				// stream is assigned.
				_currentPdfStream?.Dispose();
				_currentPdfStream = value;
			}
		}
	}

	/// <summary>
	/// Number of pages in <see cref="CurrentPdfStream"/>.
	/// </summary>
	internal static int CurrentPageCount { get; set; }
}

using System;
using System.Collections.Concurrent;

namespace Quoter.MCP;

/// <summary>
/// A process-lifetime registry that maps opaque IDs to rendered PNG temp-file paths.
/// Allows the UI and the MCP tool handlers to share rendered page images without
/// the UI needing to interact with file paths directly.
/// </summary>
internal static class McpRenderedPageRegistry {
	/// <summary>
	/// Keys are 32-char hex GUIDs, so case-insensitive matching accepts upper- or lower-case IDs
	/// alike. Entries are never removed, so the map grows for the process lifetime.
	/// </summary>
	private static readonly ConcurrentDictionary<string, string> _entries =
		new(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Registers a file path and returns its new opaque ID (formatted as <c>cq://rendered-page/{id}</c>).
	/// </summary>
	public static string Register(string filePath) {
		// The "N" format gives bare hex with no hyphens. Callers must strip the URI prefix before
		// calling TryGetFilePath.
		var id = Guid.NewGuid().ToString("N");
		_entries[id] = filePath;
		return $"cq://rendered-page/{id}";
	}

	/// <summary>
	/// Attempts to resolve an opaque page-ID back to its file path.
	/// </summary>
	public static bool TryGetFilePath(string id, out string filePath)
		=> _entries.TryGetValue(id, out filePath!);
}

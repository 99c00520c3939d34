/*
 * Runs an HTTP MCP server on a background task, listening on a localhost port picked at start, and
 * can record its address in the user's ~/.mcp.json. Start picks the port and then runs RunServer,
 * which builds a slim web app with MCP tools and resources found in the assembly and serves them
 * at /mcp until the token is cancelled. Stop cancels and waits a bounded time, and Dispose stops
 * before releasing the token source. WriteConnectionInfo reads the port that Start set, so it
 * should run after Start.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ModelContextProtocol.Protocol;
using NLog;

namespace Quoter.MCP;

internal class McpServerHost : IDisposable {
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private CancellationTokenSource? _cts;
	private Task? _serverTask;
	private int _port;

	public int Port => _port;
	public bool IsRunning => _serverTask != null && !_serverTask.IsCompleted;

	public void Start() {
		if (IsRunning)
			return;

		_cts = new CancellationTokenSource();
		// The port is chosen before the task is queued, so Port and the logged URL are set as soon
		// as Start returns.
		_port = FindAvailablePort();

		_serverTask = Task.Run(async () => {
			try {
				Logger.Info($"MCP Template Server starting on port {_port}");
				await RunServer(_cts.Token);
			}
			catch (OperationCanceledException) {
				// Expected on shutdown
			}
			catch (Exception ex) {
				Logger.Error(ex, "MCP Template Server failed");
			}
		});

		// This is logged right after the task is queued, before the server is actually listening.
		Logger.Info($"MCP Template Server available at http://localhost:{_port}/mcp");
	}

	public void Stop() {
		_cts?.Cancel();
		try {
			// Waits at most five seconds; if shutdown takes longer, Stop returns while the task is
			// still running.
			_serverTask?.Wait(TimeSpan.FromSeconds(5));
		}
		catch (AggregateException) {
			// Task was cancelled, expected
		}
	}

	public void Dispose() {
		Stop();
		_cts?.Dispose();
	}

	private async Task RunServer(CancellationToken cancellationToken) {
		var builder = WebApplication.CreateSlimBuilder();

		// Suppress the default logging output
		builder.Logging.ClearProviders();

		// Register the cookbook provider for dependency injection
		var cookbookPath = Properties.QuoterSettings.Settings?.CookbookPath ?? string.Empty;
		// When settings are missing, the provider gets an empty path.
		builder.Services.AddSingleton(new Cookbook.CookbookProvider(cookbookPath));

		builder.Services.AddMcpServer(options => {
			options.ServerInfo = new Implementation {
				Name = "sytabex-template-server",
				Version = "1.0.0"
			};
		}).WithHttpTransport().WithToolsFromAssembly()
		.WithResourcesFromAssembly();

		var app = builder.Build();

		// Configure Kestrel to listen on the selected port
		app.Urls.Add($"http://localhost:{_port}");

		app.MapMcp("/mcp");

		await app.StartAsync(cancellationToken);
		// StartAsync returns once the server is listening, and WaitForShutdownAsync then keeps the
		// task alive until the token is cancelled.
		await app.WaitForShutdownAsync(cancellationToken);
	}

	private static int FindAvailablePort() {
        // A port saved from an earlier run is tried first: starting and stopping a listener tests
        // that it is free, and any failure falls through to a new port.
        var startingPort = Properties.QuoterSettings.Settings?.LastMcpServerPort ?? default;

        try {
            if (startingPort > 0) {
                using var testListener = new TcpListener(IPAddress.Loopback, startingPort);
                testListener.Start();
                testListener.Stop();
                Logger.Info($"Reusing previous MCP server port {startingPort}");
                return startingPort;
            }
        }
        catch (Exception) {}

        // Binding to port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();

        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();

        // The new port is saved so the next start tries it first.
        Properties.QuoterSettings.Settings!.LastMcpServerPort = port;
		return port;
	}

	/// <summary>
	/// Writes (or updates) <c>~/.mcp.json</c> so that MCP clients can discover
	/// the running SytaBex template MCP server automatically.
	/// </summary>
	internal void WriteConnectionInfo() {
		try {
			var mcpPath = System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
				".mcp.json");

			System.Text.Json.Nodes.JsonNode root;
			if (System.IO.File.Exists(mcpPath)) {
				var existing = System.IO.File.ReadAllText(mcpPath);
				// Parse returns null for a document that is just null, and a fresh object is used
				// then; malformed JSON throws and is caught below without writing.
				root = System.Text.Json.Nodes.JsonNode.Parse(existing)
					?? new System.Text.Json.Nodes.JsonObject();
			}
			else {
				root = new System.Text.Json.Nodes.JsonObject();
			}

			// Ensure top-level structure
			if (root["inputs"] == null)
				root["inputs"] = new System.Text.Json.Nodes.JsonArray();
			if (root["servers"] == null)
				root["servers"] = new System.Text.Json.Nodes.JsonObject();

			// Add / update our server entry
			root["servers"]!["sytabex-template-server"] = new System.Text.Json.Nodes.JsonObject {
				["type"] = "http",
				["url"] = $"http://localhost:{_port}/mcp",
				["headers"] = new System.Text.Json.Nodes.JsonObject()
			};

			// The whole document is written back, so other keys and servers' entries are kept.
			var options = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
			System.IO.File.WriteAllText(mcpPath, root.ToJsonString(options));

			Logger.Info($"MCP connection info written to {mcpPath} (port {_port})");
		}
		catch (Exception ex) {
			// Failures are only logged, so the server keeps running without the file.
			Logger.Warn(ex, "Failed to write MCP connection info to ~/.mcp.json");
		}
	}
}

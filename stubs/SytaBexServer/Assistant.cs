// Stands in for the Cloudia assistant service that 003's ChatAPI calls, plain: an AI service is not
// rebuilt, nothing here reads or reasons. It answers under /assistant/{function} (OpenSession,
// SendChatMessage, SendFileMessage, GetMessages, ClearThread, CancelRun, SubmitToolResult), each
// refusing a request without that function's x-functions-key; the API's server/azurekeys hands
// out this address and the keys. A thread keeps the context, messages, files and tool results
// sent to it. Each message or set of tool results starts a run, which completes when it is first
// polled with one reply saying that this is a stand-in and repeating what was sent; a run not
// yet polled can be cancelled.
using CloudiaModels;
using Newtonsoft.Json.Linq;
using SytaBex.Models.AI;
using static CloudiaModels.Enums;
using static SytaBexServer.Api;

namespace SytaBexServer;

public class AssistantThread
{
    public Context Context { get; set; }
    /// <summary>The messages sent to the thread (a file message with its file).</summary>
    public List<ChatMessage> Messages { get; } = new();
    public Dictionary<string, FileMessage> Files { get; } = new();
    public List<ToolResult> ToolResults { get; } = new();
    public Dictionary<string, Run> Runs { get; } = new();
    /// <summary>The reply of each run not yet completed, by run id.</summary>
    public Dictionary<string, string> PendingReplies { get; } = new();
}

public static class Assistant
{
    /// <summary>The assistant's address on this server and a key for each function.</summary>
    public static AssistantKeys Keys(HttpContext c, SytaBexStore store)
    {
        var keys = JObject.FromObject(store.AssistantKeys).ToObject<AssistantKeys>();
        keys.AssistantUrl = $"{c.Request.Scheme}://{c.Request.Host}/assistant";
        return keys;
    }

    private static string NewId(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N");

    private static string Start(AssistantThread thread, string reply)
    {
        var run = new Run { Id = NewId("run"), Status = RunStatus.queued };
        thread.Runs[run.Id] = run;
        thread.PendingReplies[run.Id] = reply;
        return run.Id;
    }

    private static string Reply(AssistantThread thread, ChatMessage message)
    {
        var reply = $"This is the assistant stand-in; no AI answers here. You wrote: \"{message.Message}\".";
        if (message is FileMessage file)
            reply += $" With it came {file.FileName} ({Convert.FromBase64String(file.FileContent ?? "").Length} bytes).";
        var files = (message.FileIds ?? new List<string>()).Where(thread.Files.ContainsKey).Select(id => thread.Files[id].FileName).ToList();
        if (files.Count > 0)
            reply += " It refers to " + string.Join(", ", files) + ".";
        return reply;
    }

    public static void Map(WebApplication app, SytaBexStore store)
    {
        var assistant = app.MapGroup("/assistant");
        assistant.AddEndpointFilter(async (context, next) =>
        {
            var request = context.HttpContext.Request;
            var function = request.Path.Value?.Split('/').Last() ?? "";
            var key = typeof(AssistantKeys).GetProperty(function)?.GetValue(store.AssistantKeys) as string;
            if (key == null || request.Headers["x-functions-key"] != key)
                return Error(401, "The function key is missing or wrong.");
            return await next(context);
        });

        AssistantThread thread(string threadId) => threadId != null && store.AssistantThreads.TryGetValue(threadId, out var t) ? t : null;
        IResult noThread() => Error(404, "Thread not found");

        assistant.MapPost("OpenSession", async (HttpContext c, CancellationToken _) =>
        {
            var id = NewId("thread");
            store.AssistantThreads[id] = new AssistantThread { Context = await Body<Context>(c) };
            return J(id);
        });
        assistant.MapPost("SendChatMessage", async (HttpContext c, string threadId) =>
        {
            var message = await Body<ChatMessage>(c);
            if (thread(threadId) is not { } t) return noThread();
            lock (t)
            {
                message.Id ??= NewId("msg");
                t.Messages.Add(message);
                return J(Start(t, Reply(t, message)));
            }
        });
        assistant.MapPost("SendFileMessage", async (HttpContext c, string threadId) =>
        {
            var message = await Body<FileMessage>(c);
            if (thread(threadId) is not { } t) return noThread();
            lock (t)
            {
                var reply = Reply(t, message);
                message.Id ??= NewId("msg");
                var fileId = NewId("file");
                t.Messages.Add(message);
                t.Files[fileId] = message;
                return J(new FileUploadResult { FileId = fileId, RunId = Start(t, reply) });
            }
        });
        assistant.MapGet("GetMessages", (string threadId, string runId, string fromStepId) =>
        {
            if (thread(threadId) is not { } t) return noThread();
            lock (t)
            {
                if (runId == null || !t.Runs.TryGetValue(runId, out var run)) return Error(404, "Run not found");
                if (t.PendingReplies.Remove(runId, out var reply))
                {
                    var step = new StepMessage { Id = NewId("msg"), StepId = NewId("step"), Message = reply };
                    run.ChatMessages.Add(step);
                    run.LastStepId = step.StepId;
                    run.Status = RunStatus.completed;
                }
                // The steps after fromStepId.
                var from = run.ChatMessages.FindIndex(m => ((StepMessage)m).StepId == fromStepId);
                return J(new Run { Id = run.Id, Status = run.Status, LastStepId = run.LastStepId, ChatMessages = run.ChatMessages.Skip(from + 1).ToList() });
            }
        });
        assistant.MapDelete("CancelRun", (string threadId, string runId) =>
        {
            if (thread(threadId) is not { } t) return noThread();
            lock (t)
            {
                if (runId == null || !t.Runs.TryGetValue(runId, out var run)) return Error(404, "Run not found");
                if (t.PendingReplies.Remove(runId)) run.Status = RunStatus.cancelled;
                return J(run.Status.ToString());
            }
        });
        assistant.MapDelete("ClearThread", (string threadId) => store.AssistantThreads.TryRemove(threadId ?? "", out _) ? J(threadId) : noThread());
        assistant.MapPost("SubmitToolResult", async (HttpContext c, string conversationId) =>
        {
            var results = (await Body<JObject>(c))?.GetValue("toolResults", StringComparison.OrdinalIgnoreCase)?.ToObject<List<ToolResult>>() ?? new List<ToolResult>();
            if (thread(conversationId) is not { } t) return noThread();
            lock (t)
            {
                t.ToolResults.AddRange(results);
                var repeated = string.Join("; ", results.Select(r => $"{r.ToolName} ({r.CallId}): {r.Result}"));
                return J(Start(t, $"This is the assistant stand-in; no AI answers here. It took the tool results: {repeated}."));
            }
        });
    }
}

/*
 * Checks that a Run reply reads the same under Newtonsoft.Json and System.Text.Json, and that its
 * pending-call flag follows the status. It also checks that a step message held through its
 * interface still serializes with its runtime members. The Reply text feeds the first two tests,
 * and the tool call's Arguments is itself a JSON string that is parsed in a second step.
 */
using CloudiaModels;
using static CloudiaModels.Enums;

public class RunTests
{
    const string Reply = """
    {"Id":"run_1","Status":"requires_action","TotalTokens":120,
     "ChatMessages":[{"Id":"m1","Message":"Looking that up","TimeStamp":"2026-01-01T10:00:00Z"}],
     "ToolCalls":[{"Id":"t1","CallId":"call_9","ToolName":"save_prompt","TimeStamp":"2026-01-01T10:00:05Z",
                   "Arguments":"{\"Title\":\"Weekly\",\"Prompt\":\"Sum the week\",\"Description\":\"d\"}"}]}
    """;

    [Fact]
    public void RunWithToolCallReadsFromJsonAndWritesBack()
    {
        // Both serializers read the same text, so every assertion in the loop must hold for each
        // of them. The status arrives as the enum's name, not as a number, and is written back the
        // same way.
        foreach (var run in new[] { Newtonsoft.Json.JsonConvert.DeserializeObject<Run>(Reply), System.Text.Json.JsonSerializer.Deserialize<Run>(Reply) })
        {
            Assert.Equal(RunStatus.requires_action, run.Status);
            Assert.True(run.HasPendingToolCalls);
            var call = Assert.Single(run.ToolCalls);
            var args = Newtonsoft.Json.JsonConvert.DeserializeObject<SavePromptArguments>(call.Arguments);
            Assert.Equal("Weekly", args.Title);
            // The chat message must come before the tool call, which matches both their list order
            // and their timestamps.
            Assert.Equal(new[] { "m1", "t1" }, run.AllMessages.Select(m => m.Id));

            var json = System.Text.Json.JsonSerializer.Serialize(run);
            Assert.Contains("\"Status\":\"requires_action\"", json);
            Assert.Contains("\"ToolName\":\"save_prompt\"", json);
            Assert.Contains("\"Status\":\"requires_action\"", Newtonsoft.Json.JsonConvert.SerializeObject(run));
        }
    }

    [Fact]
    public void ToolCallsCountOnlyWhileTheRunWaitsForAction()
    {
        // Only the status changes. The tool call is still present, so the flag must depend on the
        // status and not just on the list.
        var run = Newtonsoft.Json.JsonConvert.DeserializeObject<Run>(Reply.Replace("requires_action", "completed"));
        Assert.False(run.HasPendingToolCalls);
    }

    [Fact]
    public void StepMessageTypedAsInterfaceWritesItsOwnMembers()
    {
        // By default System.Text.Json writes only the members of the declared type, so StepId and
        // Error appear only if IMessageBase is set up to serialize the runtime type.
        IMessageBase step = new ErrorMessage { Id = "e1", StepId = "s4", Error = "timeout" };
        var json = System.Text.Json.JsonSerializer.Serialize(step);
        Assert.Contains("\"StepId\":\"s4\"", json);
        Assert.Contains("\"Error\":\"timeout\"", json);
    }
}

/*
 * Covers model rules without a server: enum serialisation, gathered webhook validation errors, tag
 * display order and typed reading of integration message payloads. Each test builds its models
 * inline and checks the outcome of one extension method or constructor.
 */
using SytaBex.Models;
using SytaBex.Models.Exceptions;
using SytaBex.Models.Extensions;
using SytaBex.Models.Integration;
using SytaBex.Models.Plugins;

public class ModelRulesTests
{
    [Fact]
    public void MemoEnumsTravelAsNames()
    {
        var json = new Memo { MemoType = MemoType.Call, Title = "Call back" }.ToJson();
        // The enum is written as its name, not as a number, and the next line reads it back.
        Assert.Contains("\"MemoType\":\"Call\"", json);
        Assert.Equal(MemoType.Call, json.JsonAs<Memo>().MemoType);
    }

    [Fact]
    public void WebhookValidationGathersEveryProblem()
    {
        var hook = new Webhook { URL = " ", Name = "n", Events = new[] { "", "NoSuchEvent", Enum.GetNames<WebhookEvent>()[0] } };
        var ex = Assert.Throws<ModelValidationException>(hook.EnsureValid);
        // There are three errors: the blank URL, the empty event name and the unknown name. The
        // valid event adds none.
        Assert.Equal(3, ex.InnerExceptions.Count());
        Assert.Contains("Event 'NoSuchEvent' is not a valid event.", ex.Message);

        hook.URL = "https://127.0.0.1/hook";
        hook.Events = new[] { Enum.GetNames<WebhookEvent>()[0] };
        // Once the URL and events are valid, the call must return without throwing.
        hook.EnsureValid();
    }

    [Fact]
    public void TagsShowSharedOnesFirstThenBySort()
    {
        var tags = new[] { new Tag { Sort = 1, fidUser = 5 }, new Tag { Sort = 2 }, new Tag { Sort = 0, fidUser = 5 } };
        // The tag with no fidUser comes first (Sort 2), then the owned tags in Sort order (0, then
        // 1), which gives 2, 0, 1.
        Assert.Equal(new[] { 2, 0, 1 }, tags.InDisplayOrder().Select(t => t.Sort));
    }

    [Fact]
    public void SettingsChangedPayloadReadsFromJson()
    {
        var message = new IntegrationMessage("{\"Event\":{\"Event\":\"PluginSettingsChanged\"},\"Data\":[{\"Name\":\"Endpoint\",\"Value\":\"https://erp.local\"}]}");
        // The Data array becomes the payload, and Assert.Single requires that exactly one setting
        // was read from it.
        Assert.Equal("https://erp.local", Assert.Single(message.PayloadAs<IEnumerable<Setting>>()).Value);
    }
}

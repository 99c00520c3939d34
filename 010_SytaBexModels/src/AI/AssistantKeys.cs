/*
 * Carries eight string settings, seven named after assistant operations plus AssistantUrl, as a
 * plain property bag with no logic or checks.
 */
namespace SytaBex.Models.AI
{
    public class AssistantKeys
    {
        public string OpenSession { get; set; }
        public string SendChatMessage { get; set; }
        public string SendFileMessage { get; set; }
        public string GetMessages { get; set; }
        public string ClearThread { get; set; }
        public string CancelRun { get; set; }
        public string SubmitToolResult { get; set; }
        public string AssistantUrl { get; set; }
    }
}

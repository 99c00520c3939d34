namespace CloudiaModels
{
    /// <summary>
    /// A tool the assistant asks the client to run. Arguments is the tool's arguments as a JSON string.
    /// </summary>
    public class ToolCallMessage : IMessageBase
    {
        public string Id { get; set; }
        public DateTime? TimeStamp { get; set; } = DateTime.UtcNow;
        public string Message { get; set; }
        public string CallId { get; set; }
        public string ToolName { get; set; }
        public string Arguments { get; set; }
    }

    /// <summary>
    /// What the client sends back for one tool call; Result is the tool's answer as a JSON string.
    /// </summary>
    public class ToolResult
    {
        public string CallId { get; set; }
        public string ToolName { get; set; }
        public string Result { get; set; }
    }

    public class SavePromptArguments
    {
        public string Title { get; set; }
        public string Prompt { get; set; }
        public string Description { get; set; }
    }
}

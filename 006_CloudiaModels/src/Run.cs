/*
 * Tracks one run's status, token counts and messages, which are kept in four typed lists.
 * AllMessages merges those lists into one timeline ordered by timestamp, and HasPendingToolCalls
 * tells whether tool calls are waiting.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;
using static CloudiaModels.Enums;

namespace CloudiaModels
{
    public class Run
    {
        public string Id { get; set; }

        /// <summary>
        /// Both serializers read and write the status as its name, such as "requires_action".
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
        public RunStatus Status { get; set; }
        public int? PromptTokens { get; set; }
        public int? CompletionTokens { get; set; }
        public int? MaxTokens { get; set; }
        public int? TotalTokens { get; set; }
        public string LastStepId { get; set; }
        public List<ChatMessage> ChatMessages { get; set; } = new List<ChatMessage>();
        public List<FileMessage> FileMessages { get; set; } = new List<FileMessage>();
        public List<ErrorMessage> ErrorMessages { get; set; } = new List<ErrorMessage>();
        public List<ToolCallMessage> ToolCalls { get; set; } = new List<ToolCallMessage>();
        public IEnumerable<IMessageBase> AllMessages
        {
            get
            {
                var allMessages = new List<IMessageBase>();
                allMessages.AddRange(ChatMessages);
                allMessages.AddRange(FileMessages);
                allMessages.AddRange(ErrorMessages);
                allMessages.AddRange(ToolCalls);
                // Rebuilt on every read; null timestamps sort first, and ties keep chat, file,
                // error, tool order because OrderBy is stable.
                return allMessages.OrderBy(m => m.TimeStamp);
            }
        }
        /// <summary>
        /// False when tool calls exist but the status is not requires_action.
        /// </summary>
        public bool HasPendingToolCalls => ToolCalls.Count > 0 && Status == RunStatus.requires_action;
    }
}

/*
 * Chat message model; the derived-type attributes let System.Text.Json serialize a
 * ChatMessage-typed value with its subclass's extra properties.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CloudiaModels
{
    [JsonDerivedType(typeof(FileMessage))]
    [JsonDerivedType(typeof(StepMessage))]
    [JsonDerivedType(typeof(ErrorMessage))]
    public class ChatMessage : IMessageBase
    {        
        public string Id { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Set to UTC at construction; a serializer replaces it only when the input includes it.
        /// </summary>
        public DateTime? TimeStamp { get; set; } = DateTime.UtcNow;
        public List<string> FileIds { get; set; }
        public string ReasoningLevel { get; set; } = "Low";
    }
}

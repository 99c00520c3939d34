/*
 * Common shape that lets Run merge its separate message lists; the attributes register the
 * concrete types for System.Text.Json polymorphic serialization.
 */
using System;
using System.Text.Json.Serialization;

namespace CloudiaModels
{
    [JsonDerivedType(typeof(ChatMessage))]
    [JsonDerivedType(typeof(FileMessage))]
    [JsonDerivedType(typeof(StepMessage))]
    [JsonDerivedType(typeof(ErrorMessage))]
    [JsonDerivedType(typeof(ToolCallMessage))]
    public interface IMessageBase
    {
        string Id { get; set; }
        DateTime? TimeStamp { get; set; }
        string Message { get; set; }
    }
}

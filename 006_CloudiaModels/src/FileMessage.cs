/*
 * File message with name and content; upload results pair file and run ids.
 */
namespace CloudiaModels
{
    public class FileMessage : ChatMessage
    {
        public string FileName { get; set; }
        public string FileContent { get; set; }
    }

    public class FileUploadResult
    {
        public string FileId { get; set; }
        public string RunId { get; set; } = string.Empty;
    }
}

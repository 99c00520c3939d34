/*
 * Holds the result of CreateNewDocument, which the wrapper also builds itself with success false
 * on failure.
 */
namespace Signiflow.SigniflowModels
{
    public class NewDocumentResponse
    {
        public int documentId { get; set; }
        public string? message { get; set; }
        public string? messageDetail { get; set; }
        public bool success { get; set; }

    }
}

/*
 * Declares temp folder creation, returning a string, and its cleanup.
 */
namespace QuoteTemplateGenerator.Services
{
    public interface IPathService
    {
        string CreateTempFolder();
        void CleanupTempFolder();
    }
}

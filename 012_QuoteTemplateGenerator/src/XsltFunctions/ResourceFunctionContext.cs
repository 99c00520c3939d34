using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions
{
    /// <summary>
    /// Context object that holds services needed for resource extension function calls.
    /// This context is passed to ResourceExtensionFunctionCall instances.
    /// </summary>
    public class ResourceFunctionContext
    {
        /// <summary>
        /// Set once at construction and never replaced, so every resource function call sees the
        /// same service.
        /// </summary>
        public IResourceService ResourceService { get; }

        /// <summary>
        /// Rejects a null service here, so the calls that use this context need no null check of
        /// their own.
        /// </summary>
        public ResourceFunctionContext(IResourceService resourceService)
        {
            ResourceService = resourceService ?? throw new ArgumentNullException(nameof(resourceService));
        }
    }
}

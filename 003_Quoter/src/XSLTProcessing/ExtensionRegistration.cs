/*
 * Registers the resource and resource-list extension functions on a Saxon processor, so
 * stylesheets compiled with it can call them in the namespace below.
 */
using Saxon.Api;

namespace Quoter.XSLTProcessing
{
    public static class ExtensionRegistration
    {
        public const string Namespace = "http://app.quoting.example";

        public static void RegisterFunctions(qtQuote quote, Processor proc)
        {
            // Register extension functions
            proc.RegisterExtensionFunction(new ExtensionFunctions.Resource());
            proc.RegisterExtensionFunction(new ExtensionFunctions.ResourceList());

        
        }
    }
}

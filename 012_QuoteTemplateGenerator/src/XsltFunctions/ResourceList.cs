/*
 * Defines cq:resource-list(), which takes no arguments and returns the resource service's custom
 * resource names as a sequence of strings, in the order the service gives them. Each name can then
 * be passed to cq:resource. A service with no custom names gives an empty sequence.
 */
using Saxon.Api;
using System.Linq;

namespace QuoteTemplateGenerator.XsltFunctions
{
    using Services;

    public class ResourceList : ExtensionFunctionDefinition
    {
        private IResourceService _resourceService;

        public ResourceList(IResourceService resourceService)
        {
            _resourceService = resourceService;
        }

        public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[] {
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')};

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "resource-list");

        /// <summary>
        /// With zero arguments allowed, the call ignores its argument array.
        /// </summary>
        public override int MaximumNumberOfArguments => 0;

        public override int MinimumNumberOfArguments => 0;

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new ResourceListCall(_resourceService);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '*');
        }
    }

    public class ResourceListCall : ExtensionFunctionCall
    {
        private IResourceService _resourceService;

        public ResourceListCall(IResourceService resourceService)
        {
            _resourceService = resourceService;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            // Each name becomes one xs:string item.
            var items = new XdmValue(_resourceService.CustomResourceNames().Select(r => new XdmAtomicValue(r)));
            return (IXdmEnumerator)items.GetEnumerator();
        }
    }
}

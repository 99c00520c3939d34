/*
 * Defines cq:resource(name), which returns the resource service's string for a name as a single
 * xs:string. This is the same lookup Generator's PreMergeCode step uses for names that do not end
 * in "exists". An empty argument gives an empty sequence, which the '?' result type allows.
 */
using Saxon.Api;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions
{
    public class ResourceCall : ExtensionFunctionCall
    {
        private IResourceService _resourceService;

        public ResourceCall(IResourceService resourceService)
        {
            _resourceService = resourceService;
        }

        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            // Only the first item of the argument is used.
            if (arguments[0].MoveNext())
            {
                var name = ((XdmAtomicValue)arguments[0].Current).GetStringValue();
                var resource = new XdmAtomicValue(_resourceService.GetString(name));
                return (IXdmEnumerator)resource.GetEnumerator(); 
            }
            else
            {
                return EmptyEnumerator.INSTANCE;
            }
        }
    }

    public class Resource : ExtensionFunctionDefinition
    {
        private IResourceService _resourceService;

        public Resource(IResourceService resourceService)
        {
            _resourceService = resourceService;
        }

        public override XdmSequenceType[] ArgumentTypes => new XdmSequenceType[] {
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')};

        public override QName FunctionName => new QName(ExtensionRegistration.Namespace, "resource");

        public override int MaximumNumberOfArguments => 1;

        public override int MinimumNumberOfArguments => 1;

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return new ResourceCall(_resourceService);
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            return new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
        }
    }
}

// Stand-in for Saxon.Api (Saxonica's .NET XSLT 2/3 and XPath 3.1 processor): integrated extension
// functions. A call implements either the older form (IXdmEnumerator) or the newer form
// (IEnumerator<XdmItem>); the newer form hands on to the older one when only that is overridden.
namespace Saxon.Api
{
    public abstract class ExtensionFunctionDefinition
    {
        public abstract QName FunctionName { get; }
        public abstract int MinimumNumberOfArguments { get; }
        public abstract int MaximumNumberOfArguments { get; }
        public abstract XdmSequenceType[] ArgumentTypes { get; }
        public abstract XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes);
        public abstract ExtensionFunctionCall MakeFunctionCall();
    }

    public abstract class ExtensionFunctionCall
    {
        public virtual IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            throw new NotSupportedException(GetType().Name + " implements no Call");
        }

        public virtual IEnumerator<XdmItem> Call(IEnumerator<XdmItem>[] arguments, DynamicContext context)
        {
            var wrapped = arguments.Select(a => a as IXdmEnumerator ?? new XdmEnumerator(ReadAll(a))).ToArray();
            return Call(wrapped, context);
        }

        private static List<XdmItem> ReadAll(IEnumerator<XdmItem> items)
        {
            var list = new List<XdmItem>();
            while (items.MoveNext()) list.Add(items.Current);
            return list;
        }
    }
}

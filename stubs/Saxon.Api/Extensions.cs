// Stand-in for Saxon.Api (Saxonica's .NET XSLT 2/3 and XPath 3.1 processor): integrated extension
// functions. A call implements either the older form (IXdmEnumerator) or the newer form
// (IEnumerator<XdmItem>); the newer form hands on to the older one when only that is overridden.
// ExtensionObjects hands the functions registered with a processor to XslCompiledTransform.
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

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

    /// <summary>
    /// The registered functions as XslCompiledTransform extension objects, one per namespace: its
    /// type, made at run time, has a method named as each function (names such as set-signer-index
    /// hold a hyphen) for each argument count from the function's minimum to its maximum. A call
    /// makes the function's ExtensionFunctionCall with the XPath values as Xdm values (converted to
    /// the declared string, integer or boolean type; nodes as XdmNode) and hands its result back as
    /// a string, double or bool, or as nodes.
    /// </summary>
    internal static class ExtensionObjects
    {
        public static void Add(XsltArgumentList arguments, IEnumerable<ExtensionFunctionDefinition> functions)
        {
            ModuleBuilder module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Saxon.Api.ExtensionObjects"), AssemblyBuilderAccess.RunAndCollect).DefineDynamicModule("ExtensionObjects");
            int made = 0;
            foreach (var group in functions.GroupBy(f => f.FunctionName.Uri))
            {
                List<ExtensionFunctionDefinition> definitions = group.ToList();
                TypeBuilder type = module.DefineType("Functions" + made++, TypeAttributes.Public);
                FieldBuilder call = type.DefineField("Call", typeof(Func<int, object[], object>), FieldAttributes.Public);
                for (int f = 0; f < definitions.Count; f++)
                    for (int count = definitions[f].MinimumNumberOfArguments; count <= definitions[f].MaximumNumberOfArguments; count++)
                    {
                        ILGenerator il = type.DefineMethod(definitions[f].FunctionName.LocalName, MethodAttributes.Public, typeof(object), Enumerable.Repeat(typeof(object), count).ToArray()).GetILGenerator();
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldfld, call);
                        il.Emit(OpCodes.Ldc_I4, f);
                        il.Emit(OpCodes.Ldc_I4, count);
                        il.Emit(OpCodes.Newarr, typeof(object));
                        for (int a = 0; a < count; a++)
                        {
                            il.Emit(OpCodes.Dup);
                            il.Emit(OpCodes.Ldc_I4, a);
                            il.Emit(OpCodes.Ldarg, (short)(a + 1));
                            il.Emit(OpCodes.Stelem_Ref);
                        }
                        il.Emit(OpCodes.Callvirt, typeof(Func<int, object[], object>).GetMethod("Invoke"));
                        il.Emit(OpCodes.Ret);
                    }
                Type created = type.CreateType();
                object instance = Activator.CreateInstance(created);
                created.GetField("Call").SetValue(instance, (Func<int, object[], object>)((f, values) => Invoke(definitions[f], values)));
                arguments.AddExtensionObject(group.Key, instance);
            }
        }

        private static object Invoke(ExtensionFunctionDefinition definition, object[] values)
        {
            XdmSequenceType[] types = definition.ArgumentTypes;
            var xdmArguments = values.Select((v, i) => (IEnumerator<XdmItem>)new XdmEnumerator(ToXdm(v, i < types.Length ? types[i] : null))).ToArray();
            IEnumerator<XdmItem> result = definition.MakeFunctionCall().Call(xdmArguments, new DynamicContext());
            var items = new List<XdmItem>();
            while (result.MoveNext()) items.Add(result.Current);
            if (items.All(i => i is XdmNode))
                return new NodeIterator(items.Select(n => ((XdmNode)n).Node.CreateNavigator()).ToList());
            if (items.Count == 1 && items[0] is XdmAtomicValue { Value: bool or long or double or decimal } atomic)
                return atomic.Value is bool ? atomic.Value : Convert.ToDouble(atomic.Value, CultureInfo.InvariantCulture);
            return string.Join(" ", items.Select(i => i.GetStringValue()));
        }

        /// <summary>A node-set (or tree fragment) as its nodes, or atomized to the declared atomic type; a string, number or boolean as an atomic value.</summary>
        private static List<XdmItem> ToXdm(object value, XdmSequenceType type)
        {
            QName atomicType = (type?.ItemType as XdmAtomicType)?.Name;
            IEnumerable<XPathNavigator> nodes = value switch
            {
                XPathNodeIterator iterator => iterator.Cast<XPathNavigator>(),
                XPathNavigator node => new[] { node },
                _ => null
            };
            if (nodes == null)
                return new List<XdmItem> { ToAtomic(value, atomicType) };
            return nodes.Select(n => atomicType != null ? ToAtomic(n.Value, atomicType) : XPathSelector.ToItem(n)).ToList();
        }

        private static XdmItem ToAtomic(object value, QName type)
        {
            var natural = value switch { bool b => new XdmAtomicValue(b), double d => new XdmAtomicValue(d), _ => new XdmAtomicValue(Convert.ToString(value, CultureInfo.InvariantCulture)) };
            if (QName.XS_STRING.Equals(type)) return new XdmAtomicValue(natural.GetStringValue());
            if (QName.XS_INTEGER.Equals(type)) return new XdmAtomicValue(Convert.ToInt64(natural.Value, CultureInfo.InvariantCulture));
            if (QName.XS_BOOLEAN.Equals(type)) return new XdmAtomicValue(value is string s ? XmlConvert.ToBoolean(s) : Convert.ToBoolean(natural.Value));
            return natural;
        }

        private sealed class NodeIterator : XPathNodeIterator
        {
            private readonly List<XPathNavigator> _nodes;
            private int _position;

            public NodeIterator(List<XPathNavigator> nodes) { _nodes = nodes; }

            public override XPathNavigator Current => _position > 0 ? _nodes[_position - 1] : null;
            public override int CurrentPosition => _position;
            public override bool MoveNext() => _position < _nodes.Count && ++_position > 0;
            public override XPathNodeIterator Clone() => new NodeIterator(_nodes) { _position = _position };
        }
    }
}

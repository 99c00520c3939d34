using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.Utilities
{
    internal static class XdmExtensions
    {
        /// <summary>
        /// Returns the first item of the sequence as T. Returns defaultValue when the sequence is
        /// empty or when the stored value is not exactly T, because unboxing needs the exact type.
        /// Asking for int when Value holds a long gives the default.
        /// </summary>
        internal static T GetFirstAtomicParamValue<T>(this IXdmEnumerator argument, T defaultValue = default(T))
        {
            if (argument.MoveNext())
            {
                // This cast is outside the try, so a first item that is not atomic throws instead
                // of returning the default.
                var param = (XdmAtomicValue)argument.Current;
                try
                {
                    // This interface all sucks because we're doing double casting all over the place
                    // instead of being able to just specify <T> and letting .NET/Saxon figure it out
                    // But I can't override the XdmValue.Value property, and if I try to do something
                    // like:
                    //      var result = param.Value as T;
                    // ...Then my generic parameter needs to include class in the generic type 
                    // definition, and I cannot do that for struct types like int, etc.
                    //
                    // So in this case if Value can't be cast to the destination type, we get an
                    // exception, so that gets caught by the outer try / catch and returns default.
                    //
                    // This isn't a scenario that should ever happen anyway, unless Siberix comes up 
                    // with a new function in the future that has a signature I don't expect.
                    var result = (T)param.Value;
                    return result;
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Consumes one item. Returns null when the sequence is empty or when its first item is not
        /// a node.
        /// </summary>
        internal static XdmNode GetNodeFromParam(this IXdmEnumerator argument)
        {
            if (argument.MoveNext())
                return argument.Current as XdmNode;
            else
                return null;
        }
    }
}

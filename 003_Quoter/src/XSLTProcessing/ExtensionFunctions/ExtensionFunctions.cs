/*
 * Defines two Saxon XSLT extension functions that give stylesheets access to the quote package's
 * resources. Each definition class declares the function's name in the shared extension namespace,
 * its argument count and types, and its result type, and hands Saxon a new call object from
 * MakeFunctionCall. The call objects read Global.Package at evaluation time: "resource" looks up
 * one resource's text by name, and "resource-list" returns the names of resources whose type is
 * Custom.
 */
using Saxon.Api;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.XSLTProcessing.ExtensionFunctions
{
    // Concrete implementation of function call logic
    public class ResourceCall : ExtensionFunctionCall
    {
        public override IEnumerator<XdmItem> Call(IEnumerator<XdmItem>[] arguments, DynamicContext context)
        {
            // Only the first item of the argument sequence is read; if the sequence is empty, an
            // empty result is returned, which the '?' result type declared in Resource allows.
            bool moved = arguments[0].MoveNext();

            if (moved)
            {
                XdmAtomicValue arg0 = (XdmAtomicValue)arguments[0].Current;
                string resourceName = arg0.GetStringValue();

                // The lookup passes type Any, so it is not limited to the Custom resources that
                // resource-list reports.
                string result = Global.Package.GetResourceText(resourceName, qtPackageResource.PackageResouceType.Any);
                XdmAtomicValue atomic = new XdmAtomicValue(result);
                return atomic.GetEnumerator();
            }
            else
            {
                return Enumerable.Empty<XdmItem>().GetEnumerator();
            }
           
        }
    }

    // Function definition - describes the function's signature
    public class Resource : ExtensionFunctionDefinition
    {
        public override XdmSequenceType[] ArgumentTypes =>
            new XdmSequenceType[] {
                new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')
                };

        public override QName FunctionName =>
            new QName(ExtensionRegistration.Namespace, "resource");

        /// <summary>
        /// Minimum and maximum are both one, so a stylesheet must call this function with exactly
        /// one argument.
        /// </summary>
        public override int MaximumNumberOfArguments => 1;
        public override int MinimumNumberOfArguments => 1;

        public override ExtensionFunctionCall MakeFunctionCall() => new ResourceCall();

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes) =>
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '?');
    }

    public class ResourceList : ExtensionFunctionDefinition
    {
        public override XdmSequenceType[] ArgumentTypes =>
          new XdmSequenceType[] {
                new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), ' ')
          };

        public override QName FunctionName =>
          new QName(ExtensionRegistration.Namespace, "resource-list");

        /// <summary>
        /// Both bounds are zero, so a stylesheet calls resource-list with no arguments.
        /// </summary>
        public override int MaximumNumberOfArguments => 0;
        public override int MinimumNumberOfArguments => 0;

        public override ExtensionFunctionCall MakeFunctionCall() => new ResourceListCall();

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes) =>
            new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING), '*');
    }

    public class ResourceListCall : ExtensionFunctionCall
    {
        public override IEnumerator<XdmItem> Call(IEnumerator<XdmItem>[] arguments, DynamicContext context)
        {
            // Return list of custom resource names as xs:string sequence
            var values = Global.Package.Resources
                .Where(r => r.Type == qtPackageResource.PackageResouceType.Custom)
                .Select(r => new XdmAtomicValue(r.Name));

            // If the package has no Custom resources, the resulting sequence is empty, which the
            // '*' result type allows.
            var seq = new XdmValue(values); // creates a sequence of xs:string
            return seq.GetEnumerator();
        }
    }

}

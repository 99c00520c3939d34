/*
 * Generic base for the form-field extension definitions, where T is the call type each subclass
 * creates. The function name is placed in the shared extension namespace, and both the minimum and
 * maximum argument counts equal requiredParamCount, so every argument is positional and required
 * in number. ArgumentTypes defaults to field name, mapping path and an optional default string,
 * and subclasses replace it when their signature differs. MakeFunctionCall delegates to
 * CreateCallClass, which each concrete subclass must override because the base throws. The second
 * constructor also keeps the FormFieldFunctionContext, and SignatureField uses it to choose
 * between its call constructors.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using System;
using Saxon.Api;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class FormFieldBase<T> : ExtensionFunctionDefinition where T : ExtensionFunctionCall
    {
        protected FieldList _fieldList;
        protected IFormFieldValueService _formFieldValueService = null;
        /// <summary>
        /// Set only by the context constructor and null otherwise. SignatureField.CreateCallClass
        /// checks it to pick which SignatureFieldCall constructor to use.
        /// </summary>
        protected FormFieldFunctionContext _context;

        private int _requiredParamCount;
        private string _functionName;

        public FormFieldBase( string functionName , int requiredParamCount, FieldList fieldList , IFormFieldValueService formFieldValueService )
        {
            _functionName = functionName;
            _fieldList = fieldList;
            _requiredParamCount = requiredParamCount;
            _formFieldValueService = formFieldValueService;
        }

        /// <summary>
        /// Takes the field list and value service from the context and keeps the context itself as
        /// well.
        /// </summary>
        public FormFieldBase(string functionName, int requiredParamCount, FormFieldFunctionContext context)
            : this(functionName, requiredParamCount, context.FieldList, context.FormFieldValueService)
        {
            _context = context;
        }

        public override XdmSequenceType[] ArgumentTypes
        {
            get
            {
                // The '?' lets the third argument be an empty sequence, but it still has to be
                // passed because the minimum and maximum counts are equal.
                return new XdmSequenceType[]
                {
                    // field name
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // mapping path
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) ),

                    // default value
                    new XdmSequenceType(XdmAtomicType.BuiltInAtomicType(QName.XS_STRING) , '?'),
            
                };
            }
        }
            

        public override QName FunctionName
        {
            get
            {
                return new QName(ExtensionRegistration.Namespace, _functionName);
            }
        }

        /// <summary>
        /// Equal to the minimum: for example, text-field with 3 accepts exactly three arguments.
        /// </summary>
        public override int MaximumNumberOfArguments
        {
            get
            {
                return _requiredParamCount;
            }
        }

        public override int MinimumNumberOfArguments
        {
            get
            {
                return _requiredParamCount;
            }
        }

        public override ExtensionFunctionCall MakeFunctionCall()
        {
            return CreateCallClass();
        }

        public virtual T CreateCallClass()
        {
            // Reached only if a subclass does not override it, and then it fails as soon as Saxon
            // asks for a call object.
            throw new NotSupportedException();
        }

        public override XdmSequenceType ResultType(XdmSequenceType[] ArgumentTypes)
        {
            // Any number of nodes, which matches the document fragments the field calls return.
            return new XdmSequenceType(XdmAnyNodeType.Instance, '*');
        }

    }
}

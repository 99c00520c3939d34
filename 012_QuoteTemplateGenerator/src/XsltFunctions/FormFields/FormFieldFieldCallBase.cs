/*
 * Base for form-field call objects. Call forwards unchanged to InternalCall, which each subclass
 * overrides to build its field, add it to the shared FieldList and return the field's fragment.
 * Both fields are handed in by the definition that creates the call.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class FormFieldFieldCallBase : ExtensionFunctionCall
    {
        protected FieldList _fieldList;
        protected IFormFieldValueService _formFieldValueService;

        public FormFieldFieldCallBase(FieldList fieldList , IFormFieldValueService formFieldValueService)
        {
            _fieldList = fieldList;
            _formFieldValueService = formFieldValueService;
        }
        public override IXdmEnumerator Call(IXdmEnumerator[] arguments, DynamicContext context)
        {
            return InternalCall( arguments , context );
        }

        public virtual IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        { 
            // A subclass that does not override InternalCall fails on its first invocation.
            throw new NotSupportedException();
        }
    }
}

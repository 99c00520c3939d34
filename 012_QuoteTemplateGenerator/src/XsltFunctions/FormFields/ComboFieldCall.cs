/*
 * Runtime side of both combo functions. It gathers the option strings and uses the stored form
 * value for the field as the value when one exists, otherwise the default argument. It then adds a
 * ComboFormField to the shared field list and returns that field's XDM fragment built for the
 * mapping path. _hasTextInput is the only difference between the combo and combotext variants.
 */
using QuoteTemplateGenerator.XsltFunctions.FormFields;
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System.Collections.Generic;
using System.Linq;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class ComboFieldCall : FormFieldFieldCallBase
    {
        private bool _hasTextInput; // will determine whether this is a combo or a combo text ; that is; whether we allow users to submit values not in the list
        public ComboFieldCall( FieldList fieldList, bool hasTextInput , IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        {
            _hasTextInput = hasTextInput;
        }


        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            var fieldName = arguments[0].GetFirstAtomicParamValue<string>( );
            var mapToField = arguments[1].GetFirstAtomicParamValue<string>();
            string def = arguments[2].GetFirstAtomicParamValue<string>();
            IXdmEnumerator options = arguments[3];

            var list = new List<string>();
            // get list from enumerator 
            while( options.MoveNext() )
            {
                // Only atomic items are collected. Any other item in the options sequence is
                // skipped without error.
                if( options.Current is XdmAtomicValue value )
                {
                    list.Add(value.GetStringValue());
                }
            }

            // get value from template data
            string user_selection = _formFieldValueService.FormValue(fieldName);
            // Empty strings do not override the default. For example, with default "A" and a
            // stored value of "", the field keeps "A", whereas TextFieldCall would use "".
            if (string.IsNullOrEmpty(user_selection) == false)
            {
                def = user_selection;
            }

            var comboField = new ComboFormField(fieldName, _hasTextInput, list.ToArray())
            {
                Value = def
            };

            // Each call adds a new entry, even when a field with the same name has already been
            // added.
            _fieldList.Add(comboField);

            return comboField.BuildXdmDocumentFragment(mapToField);

        }
    }
}

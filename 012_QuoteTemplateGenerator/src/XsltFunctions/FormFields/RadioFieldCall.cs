using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class RadioFieldCall : FormFieldFieldCallBase
    {
        public RadioFieldCall(FieldList fieldList, IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        { 

        }

        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            string fieldName = arguments[0].GetFirstAtomicParamValue<string>();
            string mapToField = arguments[1].GetFirstAtomicParamValue<string>();
            string value = arguments[2].GetFirstAtomicParamValue<string>();
            bool? defaultSelected = arguments[3].GetFirstAtomicParamValue<bool?>();

            // get the field form data from service
            string user_selection = _formFieldValueService.FormValue(fieldName);
            // A submitted value overrides the defaults by exact, case-sensitive match: submitting
            // B selects option B and deselects A. Whitespace-only submissions keep the defaults.
            if (string.IsNullOrWhiteSpace(user_selection) == false)
            {
                // if we have a form value = is this the value for the radio group
                defaultSelected = user_selection == value;
            }

            RadioFormField radioField = null;

            // get or insert an existing complex field
            PDFFormField field = _fieldList.Get(fieldName);
            // The first call per name creates and lists the group, and later calls reuse it. A
            // non-radio field of that name makes the cast throw.
            if (field == null)
            {
                radioField = new RadioFormField( fieldName );
                _fieldList.Add(radioField);
            }
            else
            {
                radioField = (RadioFormField)field;
            }


            // Each option takes a new identifier and joins only the group, not the list.
            RadioFormField option = new RadioFormField(fieldName)
            {
                Value = value,
                InternalIdentifier = _fieldList.NextIdentifier(),
                Selected = defaultSelected ?? false
            };

            // find other options for this radio field
            // or create a grouped field and add primary option
            radioField.AddOption(option);

            return option.BuildXdmDocumentFragment(mapToField);

        }
    }
}

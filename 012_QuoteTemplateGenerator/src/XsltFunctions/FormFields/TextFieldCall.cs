/*
 * Runtime side of the text-style functions. It takes the default from the third argument when
 * there is one, treating null or empty as "". Any stored form value for the field replaces that
 * default. It then creates a TextFormField, optionally retypes it and tags it with the current
 * signer index, adds it to the shared list and returns its fragment for the mapping path.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;
using Saxon.Api;
using System.Linq;
using QuoteTemplateGenerator.Services;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    public class TextFieldCall : FormFieldFieldCallBase
    {
        /// <summary>
        /// Set by the definition: MultiLineField passes true, and TextField and the context
        /// constructor pass false.
        /// </summary>
        bool _isMultiLine;
        /// <summary>
        /// Null unless the context constructor is used, and only then is the field retyped and
        /// given a signer index.
        /// </summary>
        PDFFormField.PDFFieldType? _fieldType;
        /// <summary>
        /// Read for CurrentSignerIndex on each call, not at construction, so the signer index can
        /// change between fields.
        /// </summary>
        PDFFormFieldSettings _fieldSettings;

        public TextFieldCall(FieldList fieldList , bool multiLine , IFormFieldValueService formFieldValueService ) : base(fieldList, formFieldValueService)
        {
            // _fieldType and _fieldSettings stay null with this constructor.
            _isMultiLine = multiLine;
        }

        /// <summary>
        /// A single-line field of the given type, belonging to the signer current when it is made.
        /// </summary>
        public TextFieldCall(FormFieldFunctionContext context, PDFFormField.PDFFieldType fieldType) : this(context.FieldList, false, context.FormFieldValueService)
        {
            _fieldType = fieldType;
            _fieldSettings = context.FieldSettings;
        }

        public override IXdmEnumerator InternalCall(IXdmEnumerator[] arguments, DynamicContext context)
        {
            var fieldName = arguments[0].GetFirstAtomicParamValue<string>();
            var mapToField = arguments[1].GetFirstAtomicParamValue<string>();
            // Functions of two arguments have no default.
            var def = arguments.Length > 2 ? arguments[2].GetFirstAtomicParamValue<string>() : null;
            // Normalises a missing or empty default to "", so the field value is never null from
            // this source.
            if( string.IsNullOrEmpty( def ) )
            {
                def = string.Empty;
            }

            // get value from template data
            string user_settable_value = _formFieldValueService.FormValue(fieldName);
            // Any non-null stored value wins, including "". For example, with default "abc" and a
            // stored "", the field ends up empty.
            if (user_settable_value != null)
            {
                def = user_settable_value;
            }
           
            // create a new textfield 
            var field = new TextFormField(fieldName , _isMultiLine)
            {
                Value = def
            };
            if (_fieldType.HasValue)
            {
                field.FieldType = _fieldType.Value;
                // Reads CurrentSignerIndex at the moment the field is created, so fields made
                // under different signers get different indexes.
                field.SignerIndex = _fieldSettings.CurrentSignerIndex;
            }
            // Adding to the shared list is what makes the field part of the form, and it happens
            // once per call.
            _fieldList.Add(field);

            return field.BuildXdmDocumentFragment(mapToField);

        }
    }
}

using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Services;
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields
{
    /// <summary>
    /// Context object that holds services needed for form field processing.
    /// </summary>
    public class FormFieldFunctionContext
    {
        /// <summary>
        /// All four services are required; the constructor rejects a null for any of them.
        /// </summary>
        public FieldList FieldList { get; }

        public IFormFieldValueService FormFieldValueService { get; }

        /// <summary>
        /// The Saxon processor instance used for XSLT compilation/execution.
        /// Required for compiling XSL content from form field processors.
        /// </summary>
        public Processor Processor { get; }

        /// <summary>
        /// Of the type whose CurrentSignerIndex cq:set-signer-index writes, so field calls can read
        /// the active signer from here.
        /// </summary>
        public PDFFormFieldSettings FieldSettings { get; }

        /// <summary>
        /// Checks run in parameter order, so the first null argument is the one named in the
        /// exception.
        /// </summary>
        public FormFieldFunctionContext(FieldList fieldList, IFormFieldValueService formFieldValueService, Processor processor, PDFFormFieldSettings fieldSettings)
        {
            FieldList = fieldList ?? throw new ArgumentNullException(nameof(fieldList));
            FormFieldValueService = formFieldValueService ?? throw new ArgumentNullException(nameof(formFieldValueService));
            Processor = processor ?? throw new ArgumentNullException(nameof(processor));
            FieldSettings = fieldSettings ?? throw new ArgumentNullException(nameof(fieldSettings));
        }
    }
}

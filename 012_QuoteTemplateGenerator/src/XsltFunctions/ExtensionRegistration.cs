/*
 * Registers every template extension function on a Saxon processor and hands each one the services
 * and shared objects of a single generation run. The field functions all add to the same FieldList
 * that Generator later injects into the PDF. The markdown functions share one settings object, so
 * a setting changed by one call is seen by later calls. The message functions all forward to one
 * calc message service. Registration must happen before a stylesheet is compiled on the processor.
 */
using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions
{
    using PDFForms;
    using Services;
    using Utilities;
    using XsltFunctions.CalcMessages;
    using XsltFunctions.FormFields;

    public static class ExtensionRegistration
    {
        /// <summary>
        /// Each function's FunctionName uses this URI, so a template must bind its prefix, such as
        /// cq, to exactly this string.
        /// </summary>
        public const string Namespace = "http://app.quotetemplates.example";

        public static void RegisterFunctions(Processor proc, IResourceService resourceService, 
            IImageService imageService, MarkdownToSiberixSettings markdownSettings, FieldList pdfFormFields, PDFFormFieldSettings formFieldSettings, 
            IFormFieldValueService formFieldValueService,
            ICalcMessageService calcMessageService)
        {
            // These field functions get the list and the value service directly, while the
            // signer-aware ones below reach them through the shared context.
            proc.RegisterExtensionFunction(new Resource(resourceService));
            proc.RegisterExtensionFunction(new ResourceList(resourceService));
            proc.RegisterExtensionFunction(new Markdown(markdownSettings));
            proc.RegisterExtensionFunction(new MarkdownSet(markdownSettings));
            proc.RegisterExtensionFunction(new TextField(pdfFormFields, formFieldValueService));
            proc.RegisterExtensionFunction(new MultiLineField(pdfFormFields, formFieldValueService));
            proc.RegisterExtensionFunction(new CheckField(pdfFormFields, formFieldValueService));
            proc.RegisterExtensionFunction(new ComboField(pdfFormFields, formFieldValueService));
            proc.RegisterExtensionFunction(new ComboTextField(pdfFormFields, formFieldValueService));
            // The signer-aware field functions share one context, so cq:set-signer-index changes
            // the signer of every such field made after it.
            var formFieldContext = new FormFieldFunctionContext(pdfFormFields, formFieldValueService, proc, formFieldSettings);
            proc.RegisterExtensionFunction(new SignatureField(formFieldContext));
            proc.RegisterExtensionFunction(new InitialsField(formFieldContext));
            proc.RegisterExtensionFunction(new DateField(formFieldContext));
            proc.RegisterExtensionFunction(new DateSignedField(formFieldContext));
            proc.RegisterExtensionFunction(new FullNameField(formFieldContext));
            proc.RegisterExtensionFunction(new FirstNameField(formFieldContext));
            proc.RegisterExtensionFunction(new LastNameField(formFieldContext));
            proc.RegisterExtensionFunction(new NumberField(formFieldContext));
            proc.RegisterExtensionFunction(new EmailField(formFieldContext));
            // It receives formFieldSettings, the same instance that went into formFieldContext.
            proc.RegisterExtensionFunction(new SetSignerIndex(formFieldSettings));
            proc.RegisterExtensionFunction(new RadioField(pdfFormFields, formFieldValueService));
            proc.RegisterExtensionFunction(new FieldBackground(formFieldSettings));
            // The message functions below all share one calc message service, so a clear call
            // affects messages that earlier calls recorded.
            proc.RegisterExtensionFunction(new ImageDimensions(imageService));
            proc.RegisterExtensionFunction(new CalcMessage(calcMessageService));
            proc.RegisterExtensionFunction(new InfoMessage(calcMessageService));
            proc.RegisterExtensionFunction(new WarningMessage(calcMessageService));
            proc.RegisterExtensionFunction(new ErrorMessage(calcMessageService));
            proc.RegisterExtensionFunction(new DetailMessage(calcMessageService));
            proc.RegisterExtensionFunction(new ClearAllMessages(calcMessageService));
            proc.RegisterExtensionFunction(new ClearMessages(calcMessageService));
        }
    }
}

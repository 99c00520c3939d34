/*
 * Defines seven XSLT form-field function definitions that differ only in the name string they pass
 * to FormFieldBase and the PDF field type they give TextFieldCall. Each passes its name, 2 and the
 * shared context to the base. Each CreateCallClass returns a new TextFieldCall holding that
 * context and type, so all seven share one call implementation.
 */
using QuoteTemplateGenerator.PDFForms;
using QuoteTemplateGenerator.Utilities;

using Saxon.Api;

namespace QuoteTemplateGenerator.XsltFunctions.FormFields;

public class DateField : FormFieldBase<TextFieldCall>
{
    public DateField(FormFieldFunctionContext context) : base("date-field", 2, context) {}
    /// <summary>
    /// Each call object gets the Date type; the classes below change only this value and the name.
    /// </summary>
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.Date);
}

public class DateSignedField : FormFieldBase<TextFieldCall> {

    public DateSignedField(FormFieldFunctionContext context) : base("date-signed-field", 2, context) {}
    /// <summary>
    /// DateSigned is a separate type from Date, so templates choose between them by the function
    /// name they call.
    /// </summary>
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.DateSigned);

}

public class FullNameField : FormFieldBase<TextFieldCall>
{
    public FullNameField(FormFieldFunctionContext context) : base("full-name-field", 2, context) { }
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.FullName);
}

public class FirstNameField : FormFieldBase<TextFieldCall>
{
    public FirstNameField(FormFieldFunctionContext context) : base("first-name-field", 2, context) { }
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.FirstName);
}

public class LastNameField : FormFieldBase<TextFieldCall>
{
    public LastNameField(FormFieldFunctionContext context) : base("last-name-field", 2, context) { }
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.LastName);
}

public class NumberField : FormFieldBase<TextFieldCall>
{
    public NumberField(FormFieldFunctionContext context) : base("number-field", 2, context) { }
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.Number);
}

public class EmailField : FormFieldBase<TextFieldCall>
{
    public EmailField(FormFieldFunctionContext context) : base("email-field", 2, context) { }
    public override TextFieldCall CreateCallClass() => new TextFieldCall(_context, PDFFormField.PDFFieldType.Email);
}

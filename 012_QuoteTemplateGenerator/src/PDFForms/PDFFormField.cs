using CommonMark.Syntax;
using Saxon.Api;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Telerik.Windows.Documents.Fixed.Model.ColorSpaces;
using Telerik.Windows.Documents.Fixed.Model.Text;

namespace QuoteTemplateGenerator.PDFForms
{
    /// <summary>
    /// Base type for all form fields. Name is the key in FieldList, InternalIdentifier is set by
    /// FieldList.Add, and each subclass sets FieldType.
    /// </summary>
    public class PDFFormField
    {
        /// <summary>
        /// A unique identifier for this field.
        /// Will be automatically generated based on the order
        /// fields are added to a FieldList.
        /// </summary>
		public string InternalIdentifier;

        /// <summary>
        /// The form field type of this field.
        /// </summary>
        public PDFFieldType FieldType;

        /// <summary>
        /// A unique identifier for this field.
        /// </summary>
        public string Name;

        /// <summary>
        /// The default value to display when the form is rendered.
        /// </summary>
        public string Value;

        /// <summary>
        /// Indicates if this field must have a value before the PDF
        /// is validated. If null, no validation is performed.
        /// </summary>
        public bool? Required;

        /// <summary>
        /// The location of this field on the PDF page.
        /// </summary>
        public Rect Position;

        /// <summary>
        /// The color of this field's border.
        /// </summary>
        public RgbColor BorderColor;

        /// <summary>
        /// The color of the background of this field.
        /// </summary>
        public RgbColor BackgroundColor;

        /// <summary>
        /// A reference to the original text fragment this field came from.
        /// </summary>
        public TextFragment OriginalTextFragment;

        /// <summary>
        /// The width of the border around this field in inches.
        /// </summary>
        public double? BorderWidth;

        /// <summary>
        /// The length of dashes in this field's border in inches.
        /// </summary>
        public double? DashLength;

        /// <summary>
        /// The signer this field belongs to, counted from 1; null when the template set none.
        /// </summary>
        public int? SignerIndex;

        /// <summary>
        /// Flags such as read-only and required; null when the template gave none.
        /// </summary>
        public XsltFunctions.FormFields.FormFieldAttributes Attributes;

        /// <summary>
        /// Constructed directly, FieldType stays at its zero value, Text.
        /// </summary>
        public PDFFormField(string name)
        {
            Name = name;
        }

        public enum PDFFieldType
        {
            Text,
            MultiLineText,
            Check,
            Combo,
            ComboText,
            Radio,
            Signature,
            Date,
            DateSigned,
            DateTime,
            FullName,
            FirstName,
            LastName,
            Number,
            Email,
            Company,
            Title,
            Label,
            Initial,
            Unknown
        }

        public override string ToString()
        {
            return $"{Name} ({FieldType.ToString()})";
        }
    }

    internal static class PDFFormFieldExtensions
    {
        internal static IXdmEnumerator BuildXdmDocumentFragment(this PDFFormField field, string style)
        {
            // The text content is the field's identifier. A field never added to a FieldList has a
            // null identifier, which interpolates as empty content.
            string siberixDoc = BuildTextElement(field, style, field.InternalIdentifier); 
            return BuildXdmDocumentFragment(siberixDoc);
        }

        internal static string BuildTextElement(this PDFFormField field, string style, string content)
        {
            return $"<Text Style=\"{style}\" Content=\"{content}\"/>";
        }

        internal static IXdmEnumerator BuildXdmDocumentFragment(this string siberixTextElement)
        {
            // Create an XDM document node for these elements
            Processor p = new Processor(false);
            DocumentBuilder b = p.NewDocumentBuilder();
            // A base URI is set because the string reader supplies none.
            b.BaseUri = new Uri("file:///C:/");

            // Insert a root element because Siberix puts this whole template into the correct output element on the normal Siberix string
            siberixTextElement = siberixTextElement.Insert(0, "<root>");
            siberixTextElement += "</root>";

            using (StringReader reader = new StringReader(siberixTextElement))
            {
                try
                {
                    XdmNode doc = b.Build(reader);
                    return (IXdmEnumerator)doc.Root.GetEnumerator();
                }
                catch (StaticError)
                {
                    // Markup that cannot be parsed yields an empty sequence instead of an
                    // exception. Only StaticError is caught.
                    return EmptyEnumerator.INSTANCE;
                }
            }
        }
    }
}

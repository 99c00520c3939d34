/*
 * Reads an XSLT stylesheet, turns the qform-namespace children of its first qform:fields element
 * into a tree of groups, labels and fields, and rewrites the stylesheet with one xsl:variable per
 * field in place of that block. Field values start at their defaults, can then be filled from a
 * quote XML document, and are checked for required entries before rewriting. Fields is a flat list
 * holding the same FormField objects that sit inside the Elements tree. The expected order is a
 * constructor, optionally SetQuoteXML or SetQuoteFile, then ProcessXslt, which mutates the parsed
 * stylesheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CommonExtensions;

namespace XSLFormFieldProcessor
{
    public class Processor
    {
        /// <summary>
        /// Parsed stylesheet; ProcessXslt inserts variables into it and removes the fields block,
        /// so later calls see the rewritten document.
        /// </summary>
        XmlDocument xDocXslt;
        /// <summary>
        /// Stays null until SetQuoteXML runs; only the two value loaders read it.
        /// </summary>
        XmlDocument xDocQuote;

        /// <summary>
        /// Every field at any group depth, in document order, with unique names; label entries are
        /// not included.
        /// </summary>
        public List<FormField> Fields { get; set; }

        /// <summary>
        /// Top-level entries only; groups carry their own children.
        /// </summary>
        public List<FormElement> Elements { get; private set; }

        /// <summary>
        /// True when the fields block had any qform group, label or field child.
        /// </summary>
        public bool HasFormElements
        {
            get { return Elements.Count > 0; }
        }

        public string Name { get; set; }

        /// <summary>
        /// Reads from the stream's current position to its end; Name stays null with this
        /// constructor.
        /// </summary>
        public Processor(Stream xslStream)
        {
            StreamReader streamReader = new StreamReader(xslStream);
            string xsltContent = streamReader.ReadToEnd();
            this.Initialize(xsltContent);
        }

        /// <summary>
        /// Name comes from the file name, e.g. "C:\t\Invoice.xsl" gives "Invoice".
        /// FileShare.ReadWrite lets the file be read while another process has it open for writing.
        /// </summary>
        public Processor(string xslFilePath)
        {
            if (!File.Exists(xslFilePath))
            {
                throw new FileNotFoundException("Cannot process XSLT file - file not found.", xslFilePath);
            }

            StreamReader streamReader = new StreamReader(File.Open(xslFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Name = Path.GetFileNameWithoutExtension(xslFilePath);
            string xsltContent = streamReader.ReadToEnd();
            this.Initialize(xsltContent);
        }

        public Processor(TextReader xslReader)
        {
            string xsltContent = xslReader.ReadToEnd();
            this.Initialize(xsltContent);
        }

        public void SetQuoteXML(string xmlContent)
        {
            // UTF-16 reads in as UTF-8 - remove leading char
            // This is used for old quote file exports
            var utf8PreambleStr = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
            // The UTF-8 preamble bytes decode to the single character U+FEFF, so a leading
            // byte-order mark character is stripped. Content that is only that mark throws
            // IndexOutOfRangeException on the index check below.
            if (xmlContent.StartsWith(utf8PreambleStr))
            {
                xmlContent = xmlContent.Remove(0, utf8PreambleStr.Length);
                // remove invalid char at start of document
                if (xmlContent[0] != '<') xmlContent = xmlContent.Insert(0, "<");
            }

            xDocQuote = new XmlDocument();
            xDocQuote.LoadXml(xmlContent);

            // XPath values load first and FormItems second, so a non-blank FormItem value wins.
            // Values are not reset to defaults, so a second call keeps earlier values wherever the
            // new quote supplies nothing.
            this.LoadValuesViaXPath();
            this.LoadValuesViaQuoteFormItems();
        }

        public void SetQuoteFile(string filePath)
        {
            string xmlContent = File.ReadAllText(filePath);
            this.SetQuoteXML(xmlContent);
        }

        /// <summary>
        /// Rebuilds both lists, so no state from earlier parsing survives. With no "qform" prefix
        /// declared on the root element, Fields and Elements stay empty.
        /// </summary>
        void Initialize(string xslContent)
        {
            this.Fields = new List<FormField>();
            this.Elements = new List<FormElement>();
            this.xDocXslt = new XmlDocument();
            this.xDocXslt.LoadXml(xslContent);

            XmlNamespaceManager nsManager = GetNamespaceManagerFromDocument(this.xDocXslt);
            if (nsManager.HasNamespace("qform"))
            {
                XmlNode xsltRoot = this.xDocXslt.SelectSingleNode(@"xsl:stylesheet", nsManager);

                // The descendant axis means the first qform:fields element anywhere in the
                // document is used.
                XmlNode xFieldsNode = this.xDocXslt.SelectSingleNode(@"//qform:fields", nsManager);
                if (xFieldsNode != null)
                {
                    // The namespace URI is passed on so that children are matched by URI rather
                    // than by prefix.
                    this.AddElements(xFieldsNode, this.Elements, nsManager.LookupNamespace("qform"));
                }
            }
        }

        /// <summary>
        /// Walks the direct children recursively. Text, comments, elements from other namespaces
        /// and qform elements other than group or field are skipped.
        /// </summary>
        private void AddElements(XmlNode parent, List<FormElement> elements, string qformNamespace)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.NamespaceURI == qformNamespace)
                {
                    if (child.LocalName == "group")
                    {
                        var group = new FormGroup { Label = child.SafeAttribute("label") };
                        if (group.Label.IsNullOrWhiteSpace())
                        {
                            throw new XsltFormLoadException("A qform group must have a label.");
                        }
                        // Nested fields join the shared Fields list before the group itself is
                        // added to its parent list.
                        AddElements(child, group.Elements, qformNamespace);
                        elements.Add(group);
                    }
                    else if (child.LocalName == "field")
                    {
                        // check if it's a label
                        if (string.Equals(child.SafeAttribute("type"), "label", StringComparison.OrdinalIgnoreCase))
                        {
                            string labelText = child.SafeAttribute("label");
                            if (labelText.IsNullOrWhiteSpace())
                            {
                                throw new XsltFormLoadException("A qform label field must have a label.");
                            }
                            elements.Add(new FormLabel { Text = labelText });
                            continue;
                        }

                        var field = new FormField();
                        field.Name = child.SafeAttribute("name");
                        field.Label = child.SafeAttribute("label");
                        if (field.Label.IsNullOrWhiteSpace())
                        {
                            field.Label = field.Name.SplitCamelCase();
                        }
                        field.Required = child.SafeAttribute("required").SafeToBool();
                        field.XPathSource = child.SafeAttribute("xpath");
                        field.FieldType = child.SafeAttribute("type").ToEnum(FormFieldType.Text);
                        field.DefaultValue = child.SafeAttribute("default");
                        field.Items = child.SafeAttribute("items");
                        // Value starts as the default so it survives when the quote data supplies
                        // nothing.
                        field.Value = field.DefaultValue;

                        // validate
                        if (Fields.SingleOrDefault(f => f.Name == field.Name) != null)
                        {
                            throw new XsltFormLoadException(string.Format("Template already contains a form field named {0}. Please correct the template.", field.Name));
                        }

                        Fields.Add(field);
                        elements.Add(field);
                    }
                }
            }
        }

        /// <summary>
        /// The field name is placed inside single quotes in the XPath. A name containing an
        /// apostrophe makes the expression invalid, and this method does not catch the resulting
        /// exception.
        /// </summary>
        void LoadValuesViaQuoteFormItems()
        {
            foreach (FormField field in this.Fields)
            {
                //   /Quote/FormItems/FormItem[Name = 'ProposalFooter']/Value
                XmlNode xFormItem = this.xDocQuote.SelectSingleNode($"/Quote/FormItems/FormItem[Name = '{field.Name}']");
                if (xFormItem != null)
                {
                    xFormItem = xFormItem.SelectSingleNode("Value");
                    string value = xFormItem.SafeInnerText();
                    // A blank or whitespace FormItem value leaves the current value in place.
                    if (!value.IsNullOrWhiteSpace())
                    {
                        field.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the inner text of the first matching node; unlike the FormItems loader, a blank
        /// result still overwrites the value. No namespace manager is passed, so any exception,
        /// including one from a prefixed expression, is swallowed and the value is left as it was.
        /// </summary>
        private void LoadValuesViaXPath()
        {
            foreach (FormField field in this.Fields)
            {
                if (!field.XPathSource.IsNullOrWhiteSpace())
                {
                    try
                    {
                        XmlNodeList xNodeList = this.xDocQuote.SelectNodes(field.XPathSource);
                        if (xNodeList != null && xNodeList.Count > 0)
                        {
                            XmlNode xNode = xNodeList[0];
                            string value = xNode.SafeInnerText();
                            field.Value = value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Only prefixed declarations on the document's root element are read; a default xmlns
        /// with no colon is ignored.
        /// </summary>
        private XmlNamespaceManager GetNamespaceManagerFromDocument(XmlDocument xDoc)
        {
            XmlNamespaceManager xmlManager = new XmlNamespaceManager(xDoc.NameTable);
            // The root element is used whether or not an XML declaration comes first.
            foreach (XmlAttribute att in xDoc.DocumentElement.Attributes)
            {
                // For "xmlns:qform" the text after the colon gives the prefix "qform".
                if (att.Name.StartsWith("xmlns") && att.Name.Contains(":"))
                {
                    xmlManager.AddNamespace(att.Name.Substring(att.Name.IndexOf(":") + 1), att.Value);
                }
            }
            return xmlManager;
        }

        /// <summary>
        /// Collects every failure rather than stopping at the first, so callers receive the full
        /// list. Only Required is checked; FieldType is not checked against the value.
        /// </summary>
        public void ValidateFields()
        {
            List<FormField> validationFailures = new List<FormField>();
            foreach (FormField field in this.Fields)
            {
                if (field.Required && field.Value.IsNullOrWhiteSpace())
                {
                    validationFailures.Add(field);
                }
            }

            if (validationFailures.Count > 0)
            {
                throw new XsltFormValidationException($"{validationFailures.Count} field/s failed validation") { ValidationFieldsWhichFailed = validationFailures };
            }
        }

        public string ProcessXslt()
        {
            // Validation runs before any mutation, so a failure leaves the stylesheet untouched.
            this.ValidateFields();

            XmlNamespaceManager nsManager = GetNamespaceManagerFromDocument(this.xDocXslt);
            XmlNode xXslRoot = this.xDocXslt.SelectSingleNode(@"xsl:stylesheet", nsManager);
            XmlNode xFields = this.xDocXslt.SelectSingleNode(@"//qform:fields", nsManager);
            if (xFields == null)
            {
                // With no fields block, for example after an earlier call removed it, the
                // stylesheet is returned as it stands.
                return this.xDocXslt.OuterXml;
            }

            foreach (FormField field in this.Fields)
            {
                // e.g. <xsl:variable name="description_of_contents">Sample contents</xsl:variable>
                var newNode = this.xDocXslt.CreateNode(XmlNodeType.Element, "xsl", "variable", nsManager.LookupNamespace("xsl"));
                var nameAtt = this.xDocXslt.CreateAttribute("name");
                nameAtt.Value = field.Name;
                newNode.Attributes.Append(nameAtt);
                newNode.InnerText = field.Value;
                // Each variable is inserted before the fields block, so the variables keep the
                // order of Fields. InsertBefore requires qform:fields to be a direct child of
                // xsl:stylesheet; otherwise it throws ArgumentException.
                xXslRoot.InsertBefore(newNode, xFields);
            }

            // Removes the declarations so the output stylesheet holds only the generated
            // variables.
            xXslRoot.RemoveChild(xFields);

            return this.xDocXslt.OuterXml;
        }
    }
    
    /// <summary>
    /// Raised while parsing the template when a group or label lacks a label or a field name
    /// repeats.
    /// </summary>
    public class XsltFormLoadException : Exception
    {
        public XsltFormLoadException(string message) : base(message)
        {
        }
    }

    public class XsltFormValidationException : Exception
    {
        /// <summary>
        /// Set only by ValidateFields through its initializer; both constructors leave it null.
        /// </summary>
        public List<FormField> ValidationFieldsWhichFailed { get; set; }

        public XsltFormValidationException(string message) : base(message) { }

        public XsltFormValidationException(string message, Exception innerException) : base(message, innerException) { }
    }
}

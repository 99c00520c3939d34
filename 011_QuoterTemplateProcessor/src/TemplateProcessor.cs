/*
 * Builds one quote document from the stored template parts and a quote XML, then exports it as PDF
 * or DOCX. Each template part is deep-copied, mail-merged against a node of the quote, and
 * appended to the output in a fixed order. The constructor indexes the parts by type.
 * ProcessDocument must succeed before SaveDocument, because the merged result is kept in
 * m_ProcessedDocument between the two calls. Merging runs through a RadRichTextBox whose data
 * source wraps the current XML node and the merge callback, and the same callback supplies image
 * streams. Tags such as [paymentoption] are filled by inserting merged copies before each tag and
 * then deleting the tags.
 */
using QuoterTemplateProcessor.ProductParts;
using QuoterTemplateProcessor.Specifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.TextSearch;
using ProductPartBase = QuoterTemplateProcessor.ProductParts.ProductPartBase;
using Telerik.Windows.Documents.FormatProviders;
using Microsoft.Win32;
using Telerik.Windows.Documents.FormatProviders.OpenXml.Docx;

namespace QuoterTemplateProcessor
{
    public class TemplateProcessor
    {
        /// <summary>
        /// Copied onto the SpecPart used for the specifications section; nothing else here reads
        /// it.
        /// </summary>
        public bool TestMode { get; set; }
        private TemplateDocModel m_Doc;
        /// <summary>
        /// Stored template documents keyed by part type and filled once in the constructor. They
        /// are only ever deep-copied, never merged directly.
        /// </summary>
        private Dictionary<TemplatePartModel.PartType, RadDocument> m_partDocs;
        /// <summary>
        /// Passed to each merge data item, product part and spec part, and used to fetch image
        /// streams. It can be set after construction through MergeCallBack.
        /// </summary>
        private IMergeCallback m_MergeCallback;
        /// <summary>
        /// Null until ProcessDocument finishes, and reset to null at the start of each run.
        /// </summary>
        private RadDocument m_ProcessedDocument = null;

        public TemplateProcessor(TemplateDocModel doc)
        {
            this.m_Doc = doc;
            this.m_partDocs = new Dictionary<TemplatePartModel.PartType, RadDocument>();
            LoadDocPartsFromXaml();
        }

        public static Stream GetDemoQuoteXmlStream()
        {
            // GetManifestResourceStream returns null when the assembly has no embedded resource
            // with this name.
            return typeof(TemplateProcessor).Assembly.GetManifestResourceStream("QuoterTemplateProcessor.SampleQuote.xml");
        }

        public static Stream GetDemoImageStream()
        {
            return typeof(TemplateProcessor).Assembly.GetManifestResourceStream("QuoterTemplateProcessor.sample_image.jpg");
        }

        public IMergeCallback MergeCallBack
        {
            get { return m_MergeCallback; }
            set { this.m_MergeCallback = value; }
        }

        private void LoadDocPartsFromXaml()
        {
            // If two parts share a type, the later one in Parts wins because the indexer
            // overwrites the earlier entry.
            foreach (var rdocPart in this.m_Doc.Parts)
            {
                var radDocPart = rdocPart.Document;
                m_partDocs[rdocPart.TemplatePartType] = radDocPart;
            }
        }

        private RadDocument GetBaseDocElement(TemplatePartModel.PartType partType)
        {
            RadDocument retVal = null;
            // TryGetValue leaves retVal null when the type is absent.
            m_partDocs.TryGetValue(partType, out retVal);
            return retVal;
        }

        private RadDocument CopyOfBasePart(TemplatePartModel.PartType partType)
        {
            // Merging edits the document it is given, so callers get a deep copy and the stored
            // template stays reusable for every option and every later run. The result is null
            // when the template has no part of this type.
            var baseDocElement = GetBaseDocElement(partType);

            if (baseDocElement != null)
            {
                return baseDocElement.CreateDeepCopy() as RadDocument;
            }
            return null;
        }

        public bool SaveDocument(ref string savePath, string saveExtension)
        {
            if (this.m_ProcessedDocument == null)
            {
                throw new InvalidOperationException("Quote has not been processed. Make a call to ProcessDocument first.");
            }

            DocumentFormatProviderBase baseFormatProvider = null;
            // Null or empty becomes "pdf" and a leading dot is added, so "docx" becomes ".docx".
            // Every extension other than ".pdf" falls through to the DOCX provider, so ".rtf"
            // would also be written as DOCX.
            if (string.IsNullOrEmpty(saveExtension))
            {
                saveExtension = "pdf";
            }

            // An empty value was replaced just above, so index 0 exists.
            if (saveExtension[0] != '.')
            {
                saveExtension = saveExtension.Insert(0, ".");
            }

            switch (saveExtension)
            {
                case ".pdf":
                    // Images and page contents both use automatic compression with deflater level
                    // 9.
                    baseFormatProvider = new PdfFormatProvider() { ExportSettings = new PdfExportSettings() { ImagesCompressionMode = PdfImagesCompressionMode.Automatic, ImagesDeflaterCompressionLevel = 9, ContentsCompressionMode = PdfContentsCompressionMode.Automatic, ContentsDeflaterCompressionLevel = 9} };
                    break;

                case ".docx":
                default:
                    {
                        baseFormatProvider = new DocxFormatProvider();
                    }
                    break;
            }

            // savePath is passed by ref so that a path chosen in the dialog is handed back to the
            // caller. Cancelling the dialog returns false and writes nothing.
            if (string.IsNullOrEmpty(savePath))
            {
                // Get the path
                var svf = new SaveFileDialog();
                svf.DefaultExt = saveExtension;
                svf.Filter = (saveExtension == ".pdf" ? "PDF Documents|*.pdf" : "Documents|*.docx");

                if (svf.ShowDialog().GetValueOrDefault())
                {
                    savePath = svf.FileName;
                }
                else
                {
                    return false;
                }
            }

            try
            {
                // File.Create overwrites any existing file at savePath.
                using (Stream outputStream = File.Create(savePath))
                {
                    // Stupid hack. Sometimes it needs a little more time.
                    System.Threading.Thread.Sleep(100);
                    baseFormatProvider.Export(this.m_ProcessedDocument, outputStream);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        // right here is where we will do the merge. we'll get back a RadDocument document object ( that is WysiwygDoc) and convert it to what we want 
        public bool ProcessDocument(string sQuoteXml)
        {
            // Cleared first so that if parsing or merging throws, SaveDocument refuses to export
            // an earlier result.
            m_ProcessedDocument = null;
            var quoteXml = new XmlDocument();
            try
            {
                // Any parse failure surfaces to the caller as an ArgumentException in place of the
                // parser's own exception.
                quoteXml.LoadXml(sQuoteXml);
            }
            catch (Exception)
            {
                throw new ArgumentException("Quote XML is invalid.");
            }

            // The merged quote header becomes the output document, and every later part is
            // appended to its end.
            RadDocument documentOutput = CopyOfBasePart(TemplatePartModel.PartType.QuoteHeader);
            documentOutput = MailMergeDocument(documentOutput, quoteXml.SelectSingleNode("Quote"));

            var editor = new RadDocumentEditor(documentOutput);

            // Insert the Cover Letter after the Quote Header
            RadDocument coverLetter = CopyOfBasePart(TemplatePartModel.PartType.CoverLetter);
            // The cover letter is optional. It is merged against the Quote node and appended only
            // when the merged result is not empty.
            if (coverLetter != null)
            {
                coverLetter = MailMergeDocument(coverLetter, quoteXml.SelectSingleNode("Quote"));
                DocumentFragment doccoverletter = new DocumentFragment(coverLetter);
                if (!doccoverletter.IsEmpty)
                {
                    // Moving the caret to the last position before each insert makes every
                    // fragment land at the end, which keeps the parts in processing order.
                    documentOutput.CaretPosition.MoveToLastPositionInDocument();
                    editor.MoveSelection(documentOutput.CaretPosition, false);
                    editor.InsertFragment(doccoverletter);
                }
            }

            // Exactly one Product template part must exist, or Single throws. Its product part
            // marked Selected is used, or the first one when none is selected. SingleOrDefault
            // throws if more than one is selected, and First throws if the list is empty.
            ProductPartBase OptionProductPart = ((from p in m_Doc.Parts
                                                  where p.TemplatePartType == TemplatePartModel.PartType.Product
                                                  select p).Single().ProductParts.SingleOrDefault(pp => pp.Selected) ??
                (from p in m_Doc.Parts
                 where p.TemplatePartType == TemplatePartModel.PartType.Product
                 select p).Single().ProductParts.First());

            // loop through options
            foreach (XmlNode xmlOption in quoteXml.SelectNodes("Quote/Options/QuoteOption"))
            {
                // Insert the Option Header
                RadDocument optionHeader = CopyOfBasePart(TemplatePartModel.PartType.OptionHeader);
                // Each QuoteOption gets a fresh copy of the option header, merged against that
                // option's node.
                optionHeader = MailMergeDocument(optionHeader, xmlOption);
                // Payment options are expanded after the header merge. Each [paymentoption] tag in
                // the merged header receives one merged PaymentOption copy per PaymentOption node
                // of this option.
                AddPaymentOptions(xmlOption, optionHeader);
                DocumentFragment docOptionHeader = new DocumentFragment(optionHeader);
                if (!docOptionHeader.IsEmpty)
                {
                    documentOutput.CaretPosition.MoveToLastPositionInDocument();
                    editor.MoveSelection(documentOutput.CaretPosition, false);
                    editor.InsertFragment(docOptionHeader);
                }

                // The product part works on the whole output document. PreOptionProcess runs once
                // per option, then PreProcess, Process and PostProcess run for each
                // Products/Product node, then PostOptionProcess. Process also receives the Quote
                // node and the merge callback.
                OptionProductPart.PreOptionProcess(documentOutput);

                // loop products
                foreach (XmlNode product in xmlOption.SelectNodes("Products/Product"))
                {
                    OptionProductPart.PreProcess(documentOutput);
                    OptionProductPart.Process(documentOutput, product, quoteXml.SelectSingleNode("Quote"), this.m_MergeCallback);
                    OptionProductPart.PostProcess(documentOutput);
                }

                OptionProductPart.PostOptionProcess(documentOutput);

                // Deletes any [product] tags still in the output after the product part has run,
                // so none carry into the next option or the export.
                RemovePlaceholders(documentOutput, "[product]");

                // insert the Footers
                RadDocument optionFooter = CopyOfBasePart(TemplatePartModel.PartType.OptionFooter);

                // it's not guaranteed to exist. eg. xamltest
                // but with this block it does not insert null here
                if (optionFooter != null)
                {
                    // The option footer is handled like the header: merged against the option
                    // node, payment options expanded, and appended only if not empty.
                    optionFooter = MailMergeDocument(optionFooter, xmlOption);
                    AddPaymentOptions(xmlOption, optionFooter);
                    DocumentFragment docOptionFooter = new DocumentFragment(optionFooter);
                    if (!docOptionFooter.IsEmpty)
                    {
                        documentOutput.CaretPosition.MoveToLastPositionInDocument();
                        editor.MoveSelection(documentOutput.CaretPosition, false);
                        editor.InsertFragment(docOptionFooter);
                    }
                }
            }

            // insert the Quote Footer after the loops are done
            RadDocument quoteFooter = CopyOfBasePart(TemplatePartModel.PartType.QuoteFooter);
            // Unlike the cover letter, emptiness is checked on the template before merging, so a
            // footer that merges to nothing is still appended.
            if (quoteFooter != null && !quoteFooter.IsEmpty)
            {
                quoteFooter = MailMergeDocument(quoteFooter, quoteXml.SelectSingleNode("Quote"));
                DocumentFragment docQuoteFooter = new DocumentFragment(quoteFooter);
                documentOutput.CaretPosition.MoveToLastPositionInDocument();
                editor.MoveSelection(documentOutput.CaretPosition, false);
                editor.InsertFragment(docQuoteFooter);
            }

            RadDocument specifications = CopyOfBasePart(TemplatePartModel.PartType.Specifications);
            if (specifications != null && !specifications.IsEmpty)
            {
                specifications = MailMergeDocument(specifications, quoteXml.SelectSingleNode("Quote"));
                var specPart = new SpecPart
                {
                    TestMode = this.TestMode
                };

                // SpecPart.Process fills the specifications copy from the full quote XML and
                // returns how many specs it found. With zero found, the section is left out
                // entirely.
                var foundSpecs = specPart.Process(specifications, quoteXml, this.m_MergeCallback);

                // Group Specs together
                if (foundSpecs > 0)
                {
                    DocumentFragment docSpecs = new DocumentFragment(specifications);
                    documentOutput.CaretPosition.MoveToLastPositionInDocument();
                    editor.MoveSelection(documentOutput.CaretPosition, false);
                    editor.InsertFragment(docSpecs);
                }
            }

            // Force a Layout. Just to make sure.
            documentOutput.MeasureAndArrangeInDefaultSize();
            // Stored only after every step has completed; this is the document SaveDocument
            // exports.
            m_ProcessedDocument = documentOutput;

            return true;
        }

        private void RecursiveSubProductProcess(XmlNode xProductNode, ref RadDocument raddocOutput)
        {
            // Selects child products that are Selected, or that are Labels with a non-zero
            // SalesPriceWithChildren. In XPath 'and' binds tighter than 'or', so a selected
            // product qualifies whatever its type or price.
            foreach (XmlNode xSubProduct in xProductNode.SelectNodes("Children/Product[Selected = 'true' or Type = 'Label' and SalesPriceWithChildren != 0]"))
            {
                // do the basic subproduct merge (sending in a generic)
                RadDocument rdSubProductOutput = CopyOfBasePart(TemplatePartModel.PartType.SubProduct);
                rdSubProductOutput = MailMergeDocument(rdSubProductOutput, xSubProduct);
                // Recursing before the fragment is built means grandchildren are already merged
                // into this child's copy when it is inserted.
                RecursiveSubProductProcess(xSubProduct, ref rdSubProductOutput);
                DocumentFragment subProductFragment = new DocumentFragment(rdSubProductOutput);
                // put the [subproduct] tag in the output doc
                InsertFragmentAtPosition(raddocOutput, "[subproduct]", subProductFragment);
            }

            // Tags are removed only after all children are inserted, because
            // InsertFragmentAtPosition uses them as anchors. The cleanup then returns a new
            // document, which is why the output is passed by ref.
            RemovePlaceholders(raddocOutput, "[subproduct]");
            raddocOutput = RemoveEmptyParagraphsUsingXaml(raddocOutput);
        }

        private void AddPaymentOptions(XmlNode xOptionNode, RadDocument radOutput)
        {
            // Checked first so that a part without the tag skips the per-node copies and merges
            // entirely.
            if (ContainsTag(radOutput, "[paymentoption]"))
            {
                foreach (XmlNode xSubProduct in xOptionNode.SelectNodes("PaymentOptions/PaymentOption"))
                {
                    // do the basic subproduct merge (sending in a generic)
                    RadDocument rdSubProductOutput = CopyOfBasePart(TemplatePartModel.PartType.PaymentOption);
                    rdSubProductOutput = MailMergeDocument(rdSubProductOutput, xSubProduct);
                    DocumentFragment subProductFragment = new DocumentFragment(rdSubProductOutput);

                    // put the [subproduct] tag in the output doc
                    InsertFragmentAtPosition(radOutput, "[paymentoption]", subProductFragment);
                }

                RemovePlaceholders(radOutput, "[paymentoption]");
            }
        }

        private RadDocument MailMergeDocument(RadDocument docPart, XmlNode mergeNode)
        {
            // A document with no fields is returned as given, without setting up a text box.
            if (HasMergeFields(docPart))
            {
                // Mail merge runs through a RadRichTextBox, so the document is attached to one and
                // laid out first.
                var rtb = new RadRichTextBox();
                rtb.Document = docPart;
                rtb.Document.MeasureAndArrangeInDefaultSize();

                // The data source holds one record, the container wrapping the node and callback,
                // so MailMergeCurrentRecord merges exactly that node.
                rtb.Document.MailMergeDataSource.ItemsSource = new MergeDataItemContainer[] { new MergeDataItemContainer(mergeNode, this.m_MergeCallback) };
                rtb.Document.MailMergeDataSource.MoveToFirst();
                // Image URIs requested during the merge are resolved by OnDocumentImageLoading.
                // The handler is detached afterwards, and a new delegate instance removes it
                // because delegates compare equal by target and method.
                rtb.StreamFromUriResolving += new EventHandler<StreamFromUriResolvingEventArgs>(OnDocumentImageLoading);
                // it doesn't like it when we don't merge (image merge requests a value from a optional field etc)
                RadDocument mergedDocument = docPart;
                try
                {
                    // Produces a new merged document. If the merge throws, the unmerged docPart is
                    // returned instead.
                    mergedDocument = rtb.MailMergeCurrentRecord();
                }
                catch (Exception)
                {
                }

                rtb.StreamFromUriResolving -= new EventHandler<StreamFromUriResolvingEventArgs>(OnDocumentImageLoading);
                return mergedDocument;
            }
            return docPart;
        }

        void rtb_MergeFieldToStringConverting(object sender, MergeFieldToStringConvertingEventArgs e)
        {
            e.MergeField.Equals("1");
        }

        private void BindPictureLoadingEvent(ref RadRichTextBox docBox)
        {
            docBox.StreamFromUriResolving += new EventHandler<StreamFromUriResolvingEventArgs>(OnDocumentImageLoading);
        }

        private void UnbindPictureLoadingEvent(ref RadRichTextBox docBox)
        {
            docBox.StreamFromUriResolving -= new EventHandler<StreamFromUriResolvingEventArgs>(OnDocumentImageLoading);
        }

        private void OnDocumentImageLoading(object sender, StreamFromUriResolvingEventArgs e)
        {
            // Passes the URI text and the picture dimensions from the current data item to the
            // merge callback. Null dimensions become the defaults from FromText(""): Free true,
            // zero sizes and no max flags.
            string strUri = e.Uri.ToString();
            var dimensions = GetCurrentPictureFieldDimensions(sender as RadRichTextBox);

            if (dimensions == null)
            {
                dimensions = PictureFieldDimensions.FromText("");
            }

            e.Stream = this.MergeCallBack.GetImage(strUri, null, dimensions);
        }

        private PictureFieldDimensions GetCurrentPictureFieldDimensions(RadRichTextBox textBox)
        {
            // Reads only the first item of the data source; MailMergeDocument sets it to a
            // one-element array. PicDimensions may be null, and the caller then substitutes
            // defaults.
            var enumerator = textBox.Document.MailMergeDataSource.ItemsSource.GetEnumerator();
            enumerator.MoveNext();

            if (enumerator.Current is MergeDataItemContainer)
            {
                return ((MergeDataItemContainer)enumerator.Current).PicDimensions;
            }

            return PictureFieldDimensions.FromText("");
        }

        private IncludePictureField GetCurrentPictureField(RadRichTextBox tb)
        {
            if (tb == null)
            {
                return null;
            }

            Inline inline = tb.Document.CaretPosition.GetCurrentInline();
            if (inline.FieldStart != null)
            {
                if (inline.FieldStart is FieldRangeStart)
                {
                    return (inline.FieldStart as FieldRangeStart).Field as IncludePictureField;
                }
            }
            else if (inline is FieldRangeStart)
            {
                return (inline as FieldRangeStart).Field as IncludePictureField;
            }

            return null;
        }

        private bool HasMergeFields(RadDocument doc, DocumentElement element = null)
        {
            // Returns true as soon as any FieldRangeStart is found at any depth, not only merge
            // fields. Called with just the document, it walks each section's top-level children
            // and then recurses depth-first through Children.
            if (element == null)
            {
                foreach (Section section in doc.Sections)
                {
                    foreach (DocumentElement rootElement in section.Children)
                    {
                        if(HasMergeFields(doc, rootElement))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (DocumentElement childElement in element.Children)
                {
                    if (childElement is FieldRangeStart)
                    {
                        return true;
                    }

                    if (HasMergeFields(doc, childElement))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void InsertFragmentAtPosition(RadDocument docOutput, string positionString, DocumentFragment docFrag)
        {
            // get an editor from the place you want to put stuff
            var editor = new RadDocumentEditor(docOutput);

            // find the range whose text is tokenString
            // we use this to find where we need to put things
            positionString = Regex.Escape(positionString);
            // Escaped because FindAll takes a regular expression. Unescaped, "[subproduct]" would
            // be a character class matching any single one of its letters.
            var textRanges = new DocumentTextSearch(docOutput).FindAll(positionString);

            foreach (var textRange in textRanges)
            {
                // Each fragment is inserted at the start of the match and the tag is left after
                // it. Repeated calls therefore stack fragments before the tag in call order, so
                // inserting A and then B gives "A B [paymentoption]" until RemovePlaceholders
                // deletes the tag.
                editor.MoveSelection(textRange.StartPosition, true);
                editor.InsertFragment(docFrag);
            }
        }

        private void RemovePlaceholders(RadDocument docOutput, string positionString)
        {
            var editor = new RadDocumentEditor(docOutput);

            // find the range whose text is tokenString
            // we use this to find where we need to put things
            positionString = Regex.Escape(positionString);
            // The tag is escaped for the same regular-expression reason as in
            // InsertFragmentAtPosition.
            var textRanges = new DocumentTextSearch(docOutput).FindAll(positionString);

            foreach (TextRange textRange in textRanges)
            {
                // Each match is selected and then deleted through the editor, which removes the
                // tag text from the document.
                textRange.SetSelection(docOutput);
                editor.Delete(true);
            }
        }

        private bool ContainsTag(RadDocument doc, string tag)
        {
            tag = Regex.Escape(tag);
            // Any single match is enough for the tag to count as present.
            return new DocumentTextSearch(doc).FindAll(tag).Count() > 0;
        }

        #region horrible special case methods
        private RadDocument RemoveEmptyParagraphsUsingXaml(RadDocument doc)
        {
            // Round-trips the document through XAML. Paragraph elements with no attributes and no
            // children are removed, as are paragraphs whose only child's element name contains
            // ParagraphSymbolPropertiesStyle. The edited XAML is then imported as a new document.
            var xamlProvider = new XamlFormatProvider();
            string xaml = xamlProvider.Export(doc);
            var xdoc = new XmlDocument();
            xdoc.LoadXml(xaml);

            var nsmgr = GetNamespaceManagerFromDocument(xdoc);

            // The "t" prefix must be declared as xmlns:t on the exported root element, since the
            // namespace manager only learns prefixes declared there.
            var xParagraphNodes = xdoc.SelectNodes("//t:Paragraph", nsmgr);
            foreach (XmlNode par in xParagraphNodes)
            {
                if (par.Attributes.Count == 0 && par.ChildNodes.Count == 0)
                {
                    par.ParentNode.RemoveChild(par);
                }
                else if (par.ChildNodes.Count == 1)
                {
                    var node = par.FirstChild;
                    if (node.Name.Contains("ParagraphSymbolPropertiesStyle"))
                    {
                        // removes the if they clicked on the end of a paragraph and hit the bullet-point button, which creates a blank
                        // line item with no text - only the bullet char
                        par.RemoveChild(node);
                        par.ParentNode.RemoveChild(par);
                    }
                }
            }
            return xamlProvider.Import(xdoc.OuterXml);
        }

        private XmlNamespaceManager GetNamespaceManagerFromDocument(XmlDocument xDoc)
        {
            var namespaceManager = new XmlNamespaceManager(xDoc.NameTable);
            // Registers each prefixed xmlns declaration on the first node, so xmlns:t="..." is
            // added under prefix "t". A default xmlns without a colon is skipped.
            foreach (XmlAttribute attr in xDoc.FirstChild.Attributes)
            {
                if (attr.Name.StartsWith("xmlns") && attr.Name.Contains(':') && attr.Name.Contains(':'))
                {
                    namespaceManager.AddNamespace(attr.Name.Substring(attr.Name.IndexOf(':') + 1), attr.Value);
                }
            }

            return namespaceManager;
        }
        #endregion
    }
}

/*
 * Turns quote XML and an XSLT template into a PDF, or into the raw XML the transform produces.
 * Each public entry point gets the template text from a file, from the resource service or from
 * its argument, and passes it to GenerateQuote. GenerateQuote checks the inputs, lets the
 * form-field preprocessor rewrite the template, and then calls XSLTGenerateQuote.
 * XSLTGenerateQuote strips a BOM, splices PreMergeCode values into the template, registers the
 * extension functions against a fresh FieldList and runs Saxon. It then rejects results that
 * contain Error elements and publishes the rest through the Siberix report, injecting form fields
 * when the transform created any. Its log text goes to the output writer service whether the run
 * succeeds or fails.
 */
using Saxon.Api;
using Siberix.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace QuoteTemplateGenerator
{
    using Exceptions;
    using PDFForms;
    using Services;
    using Utilities;
    using XsltFunctions;

    public class Generator
    {
        private IImageService _imageService;
        private IResourceService _resourceService;
        private IOutputWriterService _outputWriterService;
        private IFormFieldValueService _formFieldValueService;
        private ICalcMessageService _calcMessageService;
        /// <summary>
        /// Replaced with a new list at the start of every XSLT run; the field extension functions
        /// add to it during the transform, and it then decides whether the published PDF goes
        /// through FormFieldInjector.
        /// </summary>
        private FieldList _pdfFormFieldList;

        public Generator(IImageService imageService, IResourceService resourceService, IOutputWriterService outputWriterService, IFormFieldValueService formFieldValueService, ICalcMessageService calcMessageService)
        {
            _imageService = imageService;
            _resourceService = resourceService;
            _outputWriterService = outputWriterService;
            _formFieldValueService = formFieldValueService;
            _calcMessageService = calcMessageService;
        }
    
        /// <summary>
        /// Null until the first run reaches the field-list step; after that it holds the fields of
        /// the most recent run only.
        /// </summary>
        public IEnumerable<PDFFormField> PDFFields => _pdfFormFieldList?.Fields;

        /// <summary>
        /// How many people will sign the document; the template reads it as the stylesheet
        /// parameter SigningParticipants.
        /// </summary>
        public int SigningParticipants { get; set; }

        /// <summary>
        /// How the form fields are handed on in the PDF (see PDFFormFieldSettings.FieldExportStyle).
        /// </summary>
        public PDFFormFieldSettings.FieldExportStyle PDFFieldExportStyle { get; set; } = PDFFormFieldSettings.FieldExportStyle.Fields;

        /// <summary>
        /// The whole template file is read synchronously before the asynchronous generation starts.
        /// </summary>
        public async Task<bool> GenerateQuoteUsingFile(string quoteXml, string templateFile, Stream outputStream)
        {
            string templateContent = File.ReadAllText(templateFile);

            return await GenerateQuote(quoteXml, templateContent, outputStream);
        }

        /// <summary>
        /// The template is looked up by name through the resource service rather than read from
        /// disk.
        /// </summary>
        public async Task<bool> GenerateQuoteUsingTemplateName(string quoteXml, string templateName, Stream outputStream)
        {
            string templateContent = _resourceService.GetTemplate(templateName);

            return await GenerateQuote(quoteXml, templateContent, outputStream);
        }

        public async Task<bool> GenerateQuoteUsingContent(string quoteXml, string templateContent, Stream outputStream)
        {
            return await GenerateQuote(quoteXml, templateContent, outputStream);
        }

        /// <summary>
        /// Runs only the XSLT step and returns the report writer XML it produced; no PDF is built.
        /// </summary>
        public async Task<string> GenerateReportWriterXMLUsingFile(string quoteXml, string templateFile)
        {
            string templateContent = File.ReadAllText(templateFile);

            using (MemoryStream reportXml = new MemoryStream())
            {
                // A null output stream puts XSLTGenerateQuote into validate-only mode, so the
                // Error element check is skipped and a template that emits Error elements still
                // returns its XML here.
                await GenerateQuote(quoteXml, templateContent, null, reportXml);
                return System.Text.Encoding.UTF8.GetString(reportXml.ToArray());
            }
        }

        /// <summary>
        /// Both inputs must be non-empty, and the quote XML is checked first; a template with form
        /// fields is rewritten by the preprocessor before the XSLT step sees it.
        /// </summary>
        private async Task<bool> GenerateQuote(string quoteXml, string templateContent, Stream outputStream, Stream reportXmlOutput = null)
        {
            #region Validation
            if (string.IsNullOrEmpty(quoteXml))
                throw new QuoteXmlException("Quote XML data is empty");
            if (string.IsNullOrEmpty(templateContent))
                throw new QuoteFileGenerationException("Template content is empty", null);
            #endregion

            #region Prepare PDF Form Fields
            var xslProcessor = new XSLFormFieldProcessor.Processor(new StringReader(templateContent));
            // Only templates in which the preprocessor finds fields are rewritten, and only such
            // templates receive the quote XML at this stage; any other template passes through
            // unchanged.
            if (xslProcessor.Fields.Count > 0)
            {
                xslProcessor.SetQuoteXML(quoteXml);
                templateContent = xslProcessor.ProcessXslt();
            }
            #endregion

            return await XSLTGenerateQuote(quoteXml, templateContent, outputStream, reportXmlOutput);
        }

        /// <summary>
        /// A null output stream means validate only: the template is compiled and run, but no
        /// report is built, no Error elements are checked and nothing is published. The
        /// transform's result is copied to reportXmlOutput when one is given.
        /// </summary>
        internal async Task<bool> XSLTGenerateQuote(string xmlContent, string templateContent, Stream outputStream, Stream reportXmlOutput = null)
        {
            // Yields once so that the caller gets a pending task back; everything after this point
            // runs synchronously.
            await Task.Yield();

            bool validateOnly = (outputStream == null);

            // The log starts with a blank line and a time-stamped separator, so successive runs
            // are easy to tell apart in the writer's output.
            StringWriter stringWriter = new StringWriter();
            stringWriter.WriteLine();
            stringWriter.WriteLine((DateTime.Now).ToLongTimeString() + " ----------------------------");

            // Declared outside the try so that the catch block can read its ErrorList after a
            // failed compile.
            XsltCompiler xsltCompiler = null;
            try
            {
                #region Setup Report
                // The report is only created when there is an output stream; in validate-only mode
                // it stays null and every later use is guarded by validateOnly.
                Report report = null;
                if (!validateOnly)
                {
                    report = new Report()
                    {
                        Callback = new Callback.QuoteCallback(_imageService, _resourceService)
                    };
                }
                #endregion

                #region remove BOM from xml
                string utf8WithBom = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
                if (xmlContent.StartsWith(utf8WithBom))
                {
                    xmlContent = xmlContent.Remove(0, utf8WithBom.Length);
                    if (!xmlContent.StartsWith("<"))
                        xmlContent = xmlContent.Insert(0, "<");
                }
                #endregion

                #region Load XML
                // Runs before MarkdownToSiberixSettings.Default is handed to the markdown
                // extension functions below.
                MarkdownToSiberixSettings.RestoreDefault();

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings()
                {
                    // CheckCharacters fails for a single char 8 and several of 127 in Thailand. 
                    // Since there cannot be control characters in well-formed XML, there is something else wrong.
                    CheckCharacters = false
                };
                XElement xmlData = XDocument.Load(
                    XmlReader.Create(new StringReader(xmlContent), xmlReaderSettings))
                    .Root;
                // The template is parsed as LINQ to XML so that PreMergeCode elements can be
                // replaced before Saxon compiles it.
                XElement xslElements = XDocument.Parse(templateContent).Root;
                // The report title comes from Client/ClientName; if either element is missing, the
                // cast throws and the run fails through the catch block.
                if (!validateOnly)
                    report.Info.Title = (string)xmlData.Element("Client").Element("ClientName");
                #endregion

                #region PreMergeCode
                // PreMergeCode is looked up in the template's default namespace only; a
                // differently qualified PreMergeCode element is left for the compiler.
                XNamespace ns = xslElements.GetDefaultNamespace();
                if (xslElements.Descendants(ns + "PreMergeCode").Any())
                    xslElements = PreMerge(xslElements, ns);
                #endregion

                #region Process xml
                Processor proc = new Processor();
                if (stringWriter != null)
                    proc.ErrorWriter = stringWriter;

                // A new list per run keeps fields from an earlier run out of this PDF and out of
                // PDFFields.
                _pdfFormFieldList = new FieldList();
                PDFFormFieldSettings formFieldSettings = new PDFFormFieldSettings() { ExportStyle = PDFFieldExportStyle };
                // The functions must be registered before the compiler is created and the
                // stylesheet compiled, so that calls into their namespace resolve.
                ExtensionRegistration.RegisterFunctions(proc,
                    _resourceService, _imageService, MarkdownToSiberixSettings.Default, _pdfFormFieldList, formFieldSettings, _formFieldValueService,
                    _calcMessageService);
                var doc = proc.NewDocumentBuilder().Build(xmlData.CreateReader());
                xsltCompiler = proc.NewXsltCompiler();
                // From here on, templateContent holds the merged and re-serialised template, which
                // is the text the compiler sees; the error listing in the catch block counts lines
                // in this text.
                templateContent = xslElements.ToString();
                XsltTransformer trans = xsltCompiler.Compile(new StringReader(templateContent)).Load();
                trans.InitialContextNode = doc;
                // The stylesheet parameter is always set, even when it is 0, so templates can rely
                // on it.
                trans.SetParameter(new QName("SigningParticipants"), new XdmAtomicValue(SigningParticipants));
                Serializer serializer = proc.NewSerializer();
                using (MemoryStream tempResult = new MemoryStream())
                {
                    serializer.SetOutputStream(tempResult);
                    trans.Run(serializer);
                    // The result is copied before the Error check, so a caller that asked for the
                    // report XML gets it even if the check then throws.
                    if (reportXmlOutput != null)
                    {
                        tempResult.Position = 0;
                        tempResult.CopyTo(reportXmlOutput);
                    }
                    if (!validateOnly)
                    {
                        tempResult.Seek(0, SeekOrigin.Begin);

                        XmlDocument xmlResult = new XmlDocument();
                        xmlResult.Load(tempResult);
                        // The local-name() test matches Error elements at any depth and in any
                        // namespace.
                        XmlNodeList errList = xmlResult.SelectNodes("//*[local-name() = 'Error']");
                        if (errList != null && errList.Count > 0)
                        { // Error elements found
                            var templateErrors = new System.Text.StringBuilder();
                            foreach (XmlNode errNode in errList)
                            { // process error elements
                                templateErrors.AppendLine(errNode.InnerText);
                            }
                            if (stringWriter != null)
                                stringWriter.Write(templateErrors.ToString());
                            // Each Error element's text becomes one line of TemplateCustomErrors;
                            // the catch block rethrows this exception unchanged because it is
                            // already a QuoteFileGenerationException.
                            throw new QuoteFileGenerationException("Template file reported logical errors", null) { TemplateCustomErrors = templateErrors.ToString() };
                        }
                        else
                        { // Publish the report
                            tempResult.Position = 0;
                            report.Load(tempResult);

                            // Fields created by the extension functions can't be written by the
                            // report itself, so the PDF is published to a buffer first, and the
                            // injector writes the final file to outputStream.
                            if (_pdfFormFieldList.Any && !validateOnly)
                            {
                                MemoryStream tempOut = new MemoryStream();
                                report.Publish(tempOut, FileFormat.PDF);
                                var injector = new FormFieldInjector(formFieldSettings);
                                injector.InjectFormFields(_pdfFormFieldList, tempOut, outputStream);
                            }
                            else if (!validateOnly)
                                report.Publish(outputStream, FileFormat.PDF);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                #region Handle Exception
                // Compiler errors are only collected once a compiler exists, so failures while
                // loading the XML or during PreMerge produce no compiler listing.
                string compilerErrors = null;
                if (xsltCompiler != null && xsltCompiler.ErrorList != null && xsltCompiler.ErrorList.Count > 0)
                {
                    foreach (StaticError err in xsltCompiler.ErrorList.Cast<StaticError>())
                    {
                        compilerErrors += String.Format("Line {0} Column {1} Error: {2}\r\n", err.LineNumber, err.ColumnNumber, err.Message);
                        if (err.LineNumber >= 1)
                        {
                            try
                            {
                                compilerErrors += Environment.NewLine;
                                StringReader reader = new StringReader(templateContent);
                                for (int l = 0; l < err.LineNumber + 1; l++)
                                {
                                    string line = reader.ReadLine();
                                    if (l >= (err.LineNumber - 2))
                                    {
                                        if (l == (err.LineNumber - 1))
                                            compilerErrors += ">>> ";
                                        compilerErrors += line;
                                        if (l == (err.LineNumber - 1))
                                            compilerErrors += "    <<<";
                                        compilerErrors += Environment.NewLine;
                                    }
                                }
                                compilerErrors += "\r\n";
                            }
                            catch (Exception) { }
                        }
                    }
                }
                if (stringWriter != null)
                    stringWriter.Write(compilerErrors);

                // Saxon dynamic and static errors report their line, and any other exception is
                // logged by message only.
                if (ex is DynamicError)
                {
                    DynamicError err = ex as DynamicError;
                    if (stringWriter != null)
                        stringWriter.WriteLine(String.Format("XSLT dynamic error: {0} near line {1}", err.Message, err.LineNumber));
                }
                else if (ex is StaticError)
                {
                    StaticError err = ex as StaticError;
                    if (stringWriter != null)
                        stringWriter.WriteLine(String.Format("XSLT static error: {0} near line {1}", err.Message, err.LineNumber));
                }
                else if (stringWriter != null)
                    stringWriter.WriteLine("Exception: " + ex.Message);

                // When there is an inner exception, only its stack trace is logged, not the outer
                // one.
                if (ex.InnerException != null)
                {
                    if (stringWriter != null)
                        stringWriter.WriteLine("Inner Exception: " + ex.InnerException.Message);

                    if (stringWriter != null)
                        stringWriter.WriteLine("Stack Trace: " + ex.InnerException.StackTrace);
                }
                else
                {
                    if (stringWriter != null)
                        stringWriter.WriteLine("Stack Trace: " + ex.StackTrace);
                }

                // Exceptions that are already QuoteFileGenerationException, such as the template
                // Error report, pass through unchanged; anything else is wrapped with the compiler
                // listing attached.
                if (ex is QuoteFileGenerationException)
                    throw ex;
                throw new QuoteFileGenerationException("Unable to create the quote PDF.", ex) { CompilerMessage = compilerErrors };
                #endregion
            }
            finally
            {
                #region Output Messages
                // Runs on success and on failure, so the log for every attempt reaches the output
                // writer service.
                if (stringWriter != null)
                    _outputWriterService.Write(stringWriter.GetStringBuilder());
                #endregion
            }
            return true;
        }

        /// <summary>
        /// Replaces each PreMergeCode element with a value resolved from its Name attribute. Name
        /// is split on dots and empty segments are dropped. If the last segment is "exists" in any
        /// letter case, the value is "1" or "0" from Exists, using every segment except the first
        /// and the last. For example, "Res.Logo.Main.Exists" checks "Logo.Main". Any other name
        /// looks up a string under its last segment, so "Res.Greeting" uses "Greeting". An empty or
        /// missing Name leaves no segments, Last() throws, and the run fails.
        /// </summary>
        private XElement PreMerge(XElement xElement, XNamespace ns)
        {
            // ToList takes a snapshot first, because ReplaceWith changes the tree that Descendants
            // would otherwise still be walking.
            foreach (XElement xMerge in xElement.Descendants(ns + "PreMergeCode").ToList())
            {
                string[] variables = (xMerge.Attribute("Name")?.Value ?? "").Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string val;
                if (variables.Last()?.ToLower() == "exists")
                    val = Exists(string.Join(".", variables.Skip(1).Take(variables.Length - 2))) ? "1" : "0";
                else
                    val = _resourceService.GetString(variables.Last());
                object replacement = val;
                // A value that parses as one element is inserted as markup. A parse error that
                // mentions multiple roots is retried inside a wrapper so that all sibling nodes
                // are inserted. Any other parse failure leaves the raw string, which is inserted
                // as text.
                try
                {
                    replacement = XElement.Parse(val);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("multiple root"))
                    {
                        try
                        {
                            replacement = XElement.Parse("<root>" + val + "</root>").Nodes();
                        }
                        catch (Exception) { }
                    }
                }
                xMerge.ReplaceWith(replacement);
            }
            return xElement;
        }

        /// <summary>
        /// Checks the resource service's images, then its strings, then the image service, and
        /// returns true at the first match.
        /// </summary>
        private bool Exists(string name)
        {
            if (_resourceService.ImageExists(name))
                return true;
            if (_resourceService.StringExists(name))
                return true;
            if (_imageService.ImageExists(name))
                return true;
            return false;
        }
    }
}

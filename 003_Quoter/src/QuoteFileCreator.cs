using System;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Windows;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using QuoteTemplateGenerator;
using Quoter.Services;
using QuoteTemplateGenerator.PDFForms;

namespace Quoter
{
    /// <summary>
    /// Produces quote output for the quote held in m_quote from a template file: GetTemplateType
    /// picks between an XSLT path and a document-template path, and the XSLT path also records
    /// which PDF form fields were generated.
    /// </summary>
    class QuoteFileCreator
    {
        /// <summary>
        /// Carries CompilerMessage besides the usual message and inner exception, so callers
        /// catching it get any collected compiler text along with the failure.
        /// </summary>
        internal class QuoteFileCreatorException : Exception
        {
            public QuoteFileCreatorException(string message, Exception inner = null) : base(message, inner) { }
            /// <summary>
            /// Rewraps an existing instance, keeping its message, inner exception and
            /// CompilerMessage.
            /// </summary>
            public QuoteFileCreatorException(QuoteFileCreatorException exception) : this(exception.Message, exception.InnerException)
            {
                CompilerMessage = exception.CompilerMessage;
            }
            internal string CompilerMessage { get; set; }
            internal string TemplateCustomErrors { get; set; }
        }

        /// <summary>
        /// The quote being generated; it must be set through SetQuote first, because the form path
        /// calls SetFormItemValue on it directly and the other paths hand it to the callback and
        /// services.
        /// </summary>
        private qtQuote m_quote;
        /// <summary>
        /// Reset at the start of GenericGenerateQuote and set again only after an XSLT generation,
        /// from the generator's PDFFields.
        /// </summary>
        private bool m_hasFormFields = false;

        /// <summary>
        /// Passed unchanged to CalcMessageService together with the quote for each XSLT generation.
        /// </summary>
        internal Func<Action, bool> TryFinaliseCalculationMessages { get; set; }

        internal void SetQuote(qtQuote q) { m_quote = q; }
        internal qtQuote GetQuote() { return m_quote; }

        /// <summary>
        /// Copied onto the generator's PDFFieldExportStyle for each XSLT generation.
        /// </summary>
        public PDFFormFieldSettings.FieldExportStyle DocSigningExportFormat { get; set; } = PDFFormFieldSettings.FieldExportStyle.Fields;

        public bool HasFormFields { get { return m_hasFormFields; } }
        /// <summary>
        /// Null when the generator reports no field list, an empty list when it reports none
        /// created; only the XSLT path assigns it.
        /// </summary>
        public IList<PDFFormField> FormFieldsCreated { get; private set; }

        /// <summary>
        /// Returns 1 as soon as any line contains the text "Telerik.Windows.Documents" and 0
        /// otherwise; for example, a template with that text on its third line gives 1 after three
        /// lines are read, and reading stops there.
        /// </summary>
        private short GetTemplateType(string sTemplateFile)
        {
            // Sniff for the generator type.
            short nReturn = 0;
            using (StreamReader sr = new StreamReader(File.OpenRead(sTemplateFile)))
            {
                do
                {
                    string sLine = sr.ReadLine();
                    // A plain substring test on each line, so the text counts wherever it appears,
                    // not only in a particular element.
                    if (sLine.Contains("Telerik.Windows.Documents"))
                    {
                        nReturn = 1;
                        break;
                    }
                } while (!sr.EndOfStream);
            }
            return nReturn;
        }

        /// <summary>
        /// Returns false when the user cancels the form dialog; sExtension is used only by the
        /// document-template path, and signingParticipantCount only by the XSLT path.
        /// </summary>
        internal async Task<bool> GenericGenerateQuote(string sXmlFile, 
            string sTemplate, 
            Stream outputStream, 
            string sExtension, 
            bool suppressForm = false, 
            bool suppressPDFCreation = false,
            int signingParticipantCount = 0)
        {
            bool bReturn = false;

            // Cleared here so a flag from an earlier run doesn't survive a run that creates no
            // fields or takes the document-template path.
            m_hasFormFields = false;

            switch (GetTemplateType(sTemplate))
            {
                case 0:
                { 
                    // Check if the template has any form elements in it
                    XSLFormFieldProcessor.Processor formProcessor = new XSLFormFieldProcessor.Processor(sTemplate);
                    // Without form elements the original template is used as it stands; with them,
                    // a processed copy replaces it and the original file is left unchanged.
                    if (formProcessor.HasFormElements)
                    {
                        formProcessor.SetQuoteFile(sXmlFile);

                        // If there are forms, copy the template
                        string sTemplateCopy = Path.GetTempFileName();
                        // GetTempFileName creates an empty file, and File.Copy without overwrite
                        // throws when the destination exists, so the placeholder is deleted first
                        // while its unique name is kept.
                        File.Delete(sTemplateCopy);
                        File.Copy(sTemplate, sTemplateCopy);
                        // With suppressForm set no prompt is shown, and the loop below writes
                        // whatever values the processor already holds.
                        if (!suppressForm)
                        {
                            // Prompt for the field values
                            if (!Application.Current.Dispatcher.Invoke(() =>
                            {
                                QuoteFormInputDialog dlg = new QuoteFormInputDialog
                                {
                                    Owner = Global.TheMainWindow.ParentOfType<Window>(),
                                    XslFormProcessor = formProcessor
                                };
                                return dlg.ShowDialog().GetValueOrDefault();

                            })) return false;
                        }

                        // Set the values onto the quote dom
                        foreach (XSLFormFieldProcessor.FormField field in formProcessor.Fields)
                        {
                            // The values go onto the quote so the later generation sees them.
                            m_quote.SetFormItemValue(field.Name, field.Value);
                        }

                        // Process the template into the copy
                        string xsltContent = formProcessor.ProcessXslt();
                        // The processed XSLT overwrites the temp copy, and sTemplate is pointed at
                        // it so the XSLT step below uses the processed version.
                        File.WriteAllText(sTemplateCopy, xsltContent);
                        sTemplate = sTemplateCopy;
                    }
                    // Both the plain and the form-processed XSLT cases end here.
                    bReturn = await XSLTGenerateQuote(sXmlFile, sTemplate, outputStream, signingParticipantCount);
                    break;
                }
                case 1:
                {
                    // A Word-style template (011): merged with the quote XML and saved to a temp
                    // file in the requested format, which is then copied to the output stream. The
                    // template processor builds rich-text boxes, so it runs on the UI thread.
                    string sOutputFile = Path.GetTempFileName();
                    // SaveDocument takes sOutputFile by ref and may change it; since the lambda
                    // captures the local, the path read by OpenRead below is the one it leaves.
                    bReturn = Application.Current.Dispatcher.Invoke(() =>
                    {
                        TemplateCallback callback = new TemplateCallback();
                        callback.SetQuote(m_quote);
                        QuoterTemplateProcessor.TemplateProcessor processor = new QuoterTemplateProcessor.TemplateProcessor(QuoterTemplateProcessor.TemplateDocModel.LoadFromFile(sTemplate))
                        {
                            MergeCallBack = callback
                        };
                        processor.ProcessDocument(File.ReadAllText(sXmlFile));
                        return processor.SaveDocument(ref sOutputFile, sExtension);
                    });
                    // The saved file is copied into outputStream from that stream's current
                    // position, and the stream is left open for the caller.
                    using (FileStream fs = File.OpenRead(sOutputFile))
                    {
                        fs.CopyTo(outputStream);
                    }
                    // Once copied, the temp output is passed to the helper for deletion.
                    HelperFunctions.TryDeleteTempFile(sOutputFile);
                    break;
                }
            }

            return bReturn;
        }


        /// <summary>
        /// Rewrites the XML file in place, replacing each PreMergeCode element with the text that
        /// QuoteCallback.OnMergeCode returns for its Name attribute.
        /// </summary>
        internal void XSLTPreMerge(string sXmlFile)
        {
            // Open the XML file
            using (FileStream fs = new FileStream(sXmlFile, FileMode.Open, FileAccess.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    // Read the file.
                    string sXmlFileContents = sr.ReadToEnd();

                    // One callback serves every block in the file and is disposed once all are
                    // replaced.
                    using (QuoteCallback c = new QuoteCallback())
                    {
                        // Scan for the PreMergeCode tags.
                        int nLocation = sXmlFileContents.IndexOf("<PreMergeCode ");

                        // The search pattern ends in a space, so only a PreMergeCode tag followed
                        // by attributes is found.
                        while (nLocation != -1)
                        {
                            // Extract the Name attribute.
                            string sName = sXmlFileContents.Substring(sXmlFileContents.IndexOf("Name=\"", nLocation));
                            sName = sName.Substring(sName.IndexOf('"') + 1);
                            sName = sName.Substring(0, sName.IndexOf('"'));

                            // Preprocess the contents of the code.
                            string sPreMergeResults = string.Empty;

                            // Handle the case where we're dealing with a pair of start/end tags.
                            int endCodeLocation = sXmlFileContents.IndexOf("</PreMergeCode>", nLocation);
                            if (endCodeLocation != -1)
                            {
                                endCodeLocation = endCodeLocation + "</PreMergeCode>".Length;
                            }
                            int nSelfClosingTag = sXmlFileContents.IndexOf("/>", nLocation);
                            int nNextPreMergeCodeBlock = nSelfClosingTag == -1 ? int.MaxValue : nSelfClosingTag + 2;

                            // Despite its name this is an end index: whichever of the "/>" end and
                            // the closing-tag end comes first. For <PreMergeCode Name="A"/> at
                            // index 100, "/>" sits at 122, so the end is 124 and 24 characters are
                            // removed; if neither is found the count is huge and Remove throws
                            // ArgumentOutOfRangeException.
                            int nLengthOfBlockToDelete = endCodeLocation == -1 ? nNextPreMergeCodeBlock : Math.Min(endCodeLocation, nNextPreMergeCodeBlock);

                            sPreMergeResults = c.OnMergeCode(sName);

                            // Get rid of the PreMergeCode tag.
                            sXmlFileContents = sXmlFileContents.Remove(nLocation, nLengthOfBlockToDelete - nLocation);

                            // .. and replace with the result.
                            sXmlFileContents = sXmlFileContents.Insert(nLocation, sPreMergeResults);

                            // Is there another code block.
                            nLocation = sXmlFileContents.IndexOf("<PreMergeCode ");
                        }
                    }

                    // Truncate the file.
                    fs.SetLength(0);

                    // Re-write the file.
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(sXmlFileContents);
                        sw.Flush();
                        sw.Close();
                    }
                    fs.Close();
                }
            }
        }


        /// <summary>
        /// Runs the XSLT generation on the thread pool with a fresh set of services, records the
        /// PDF form fields created and wraps any failure in QuoteFileCreatorException, logging
        /// details when the template debug window is open.
        /// </summary>
        internal async Task<bool> XSLTGenerateQuoteUsingContent(string quoteXmlContent, string templateContent, Stream outputStream, int signingParticipantCount = 0)
        {
            StringWriter outputWriter = null;

            // The log is built only while the debug window exists; otherwise outputWriter stays
            // null and every write below is skipped through the null-conditional calls.
            if (MainWindow.TemplateDebugWindow != null)
            {
                outputWriter = new StringWriter();
                outputWriter.WriteLine();
                outputWriter.WriteLine("----------------------------");
                outputWriter.WriteLine(DateTime.Now.ToLongTimeString() + " ----------------------------");
            }

            Saxon.Api.XsltCompiler compiler = null;

            CalcMessageService calcMessageService = new(m_quote, TryFinaliseCalculationMessages);
            // Prepare runs before generation, and Finalise runs in the finally block on both
            // success and failure.
            calcMessageService.Prepare();

            try
            {
                return await Task.Run(async () =>
                {
                    // The current directory is process-wide, so relative paths used during
                    // generation resolve against the template folder for the whole process, not
                    // just this task.
                    Directory.SetCurrentDirectory(Global.TemplateFolder);
                    ImageService imageService = new ImageService(m_quote);
                    ResourceService resourceService = new ResourceService();
                    OutputWriterService writerService = new OutputWriterService();
                    FormFieldValueService formService = new FormFieldValueService(m_quote);
                    Generator quoteGenerator = new(imageService, resourceService, writerService, formService, calcMessageService);
                    quoteGenerator.SigningParticipants = signingParticipantCount;
                    quoteGenerator.PDFFieldExportStyle = DocSigningExportFormat;
                    bool success = await quoteGenerator.GenerateQuoteUsingContent(quoteXmlContent, templateContent, outputStream);
                    // False when PDFFields is null or empty.
                    m_hasFormFields = quoteGenerator.PDFFields?.Any() ?? false;
                    FormFieldsCreated = quoteGenerator.PDFFields?.ToList();
                    return success;
                });
            }
            catch (Exception ex)
            {
                string compilerMessage = null;

                if (compiler != null && compiler.GetErrorList() != null && compiler.GetErrorList().Count > 0)
                {
                    foreach (object o in compiler.GetErrorList())
                    {
                        compilerMessage += o.ToString() + "\r\n";
                    }
                }

                if (outputWriter != null) outputWriter.Write(compilerMessage);

                // Saxon errors give the template line number, which helps find the failing XSLT
                // instruction.
                if (ex is Saxon.Api.DynamicError)
                {
                    Saxon.Api.DynamicError error = ex as Saxon.Api.DynamicError;
                    outputWriter?.WriteLine($"XSLT dynamic error: {error.Message} near line {error.LineNumber}");
                }
                else if (ex is Saxon.Api.StaticError)
                {
                    Saxon.Api.StaticError error = ex as Saxon.Api.StaticError;
                    outputWriter?.WriteLine($"XSLT static error: {error.Message} near line {error.LineNumber}");
                }
                else
                {
                    outputWriter?.WriteLine("Exception: " + ex.Message);
                }

                // An inner exception's stack trace is logged in preference to the outer one.
                if (ex.InnerException != null)
                {
                    outputWriter?.WriteLine("Inner Exception: " + ex.InnerException.Message);
                    outputWriter?.WriteLine("Stack Trace: " + ex.InnerException.StackTrace);
                }
                else
                {
                    outputWriter?.WriteLine("Stack Trace: " + ex.StackTrace);
                }

                // An existing QuoteFileCreatorException keeps its own message; any other exception
                // becomes the inner exception of a generic one.
                if (ex is QuoteFileCreatorException qfce)
                    throw new QuoteFileCreatorException(qfce) { CompilerMessage = compilerMessage };

                throw new QuoteFileCreatorException("Unable to create the quote PDF.", ex) { CompilerMessage = compilerMessage };
            }
            finally
            {
                // The log is handed to the debug window on success as well as on failure.
                if (outputWriter != null)
                {
                    MainWindow.TemplateDebugWindow.AddContent(outputWriter.GetStringBuilder());
                }

                calcMessageService.Finalise();
            }
        }

        /// <summary>
        /// Reads both files whole as text and delegates; failures such as a missing file are
        /// wrapped in QuoteFileCreatorException, and one that already is of that type is rewrapped
        /// with its CompilerMessage kept.
        /// </summary>
        internal async Task<bool> XSLTGenerateQuote(string sXmlFile, string sTemplate, Stream outputStream, int signingParticipantCount = 0)
        {
            try
            {
                string xmlContent = File.ReadAllText(sXmlFile);
                string xsltContent = File.ReadAllText(sTemplate);
                return await XSLTGenerateQuoteUsingContent(xmlContent, xsltContent, outputStream, signingParticipantCount);
            }
            catch (Exception ex)
            {
                if (MainWindow.TemplateDebugWindow != null)
                {
                    StringWriter outputWriter = new StringWriter();
                    outputWriter.WriteLine(DateTime.Now.ToLongTimeString() + " ----------------------------");
                }

                if (ex is QuoteFileCreatorException qfce) throw new QuoteFileCreatorException(qfce);

                throw new QuoteFileCreatorException("Unable to create the quote PDF.", ex);
            }
        }
    }
}

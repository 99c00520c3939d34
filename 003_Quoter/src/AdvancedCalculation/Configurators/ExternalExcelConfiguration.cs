/*
 * Opens a product's configuration workbook in the system's spreadsheet application and pushes the
 * user's edits back into the product. OpenExcelConfig gets a local path from PrepareConfigFile,
 * launches the file through the shell, and then starts watching it. PrepareConfigFile reuses the
 * local file, replaces it with the server attachment when the hashes differ, or falls back to the
 * product template. On each change or rename of the file, UpdateProduct reloads the workbook,
 * reads rows from the configured sheet and columns, and applies them on the UI dispatcher.
 * Watching ends when the quote that holds the product raises QuoteClosed.
 */
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using CommonExtensions;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Attachment = SytaBex.Models.Attachment;
using static Quoter.AdvancedCalculation.Configurators.ConfigDialog;

namespace Quoter.AdvancedCalculation.Configurators
{
    internal class ExternalExcelConfiguration
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Product whose workbook is opened and which receives the imported rows.
        /// </summary>
        private qtProduct m_product;
        private Process m_runningProcess;
        private FileSystemWatcher m_watcher;
        /// <summary>
        /// Set by OpenExcelConfig before StartTrackingChanges runs; the watcher filter and
        /// UpdateProduct both read this path.
        /// </summary>
        private string m_configFile;

        /// <summary>
        /// Moves any copy from the OS temp folder into the current folder, then checks only the
        /// current path. If the move fails (for example, File.Move throws when the destination
        /// already exists), the error is swallowed and the old copy stays where it is.
        /// </summary>
        internal static bool TempConfigFileExists(qtProduct p)
        {
            var oldConfigFilePath = OldTempFolderConfigFilePath(p);
            var configFilePath = GetTempConfigFilePath(p);

            if (File.Exists(oldConfigFilePath))
            {
                //move old temp file to new location. 
                try
                {
                    File.Move(oldConfigFilePath, configFilePath);
                }
                catch (Exception)
                {
                }
            }

            return File.Exists(configFilePath);
        }


        /// <summary>
        /// Legacy location: the OS temp folder plus "&lt;UniqueID&gt; - &lt;workbook name&gt;".
        /// With no ConfigurationWorkbook the name part is empty, so the file name ends in "UniqueID
        /// - ".
        /// </summary>
        private static string OldTempFolderConfigFilePath(qtProduct p)
        {
            var tempFolder = Path.GetTempPath();
            return Path.Combine(tempFolder, $"{p.UniqueID} - {p.ConfigurationWorkbook?.Name}");
        }

        /// <summary>
        /// Creates the config folder if needed. The stored ConfigExcelPath is only a file name
        /// (PrepareConfigFile saves it through GetFileName), so Combine places it in that folder.
        /// For example, UniqueID 42 with workbook "Pricing.xlsx" and no stored name gives
        /// "&lt;folder&gt;\42 - Pricing.xlsx".
        /// </summary>
        internal static string GetTempConfigFilePath(qtProduct p)
        {
            var tempFolder = Global.ConfigWorkbookPath;
            HelperFunctions.EnsureDirectory(tempFolder);
            if (string.IsNullOrEmpty(p.ConfigExcelPath))
                return Path.Combine(tempFolder, $"{p.UniqueID} - {p.ConfigurationWorkbook?.Name}");
            return Path.Combine(tempFolder, p.ConfigExcelPath);
        }

        internal ExternalExcelConfiguration(qtProduct p)
        {
            m_product = p;
        }

        internal async Task OpenExcelConfig()
        {

            // Nothing is opened unless a local file already exists or the workbook is flagged to
            // open externally. PrepareConfigFile sits outside the try, so its exceptions reach the
            // caller.
            if (TempConfigFileExists(m_product) || (m_product.ConfigurationWorkbook != null && m_product.ConfigurationWorkbook.OpenExternal))
            {
                m_configFile = await PrepareConfigFile();

                try
                {
                    m_runningProcess = new Process();
                    m_runningProcess.StartInfo = new ProcessStartInfo(m_configFile);
                    // Shell execute opens the file with the application registered for its
                    // extension instead of running it as a program.
                    m_runningProcess.StartInfo.UseShellExecute = true;
                    m_runningProcess.Start();
                    m_runningProcess.EnableRaisingEvents = true;
                    m_runningProcess.Exited += Process_Exited;
                    // Must come after m_configFile is assigned, because the watcher derives its
                    // folder and filter from that path.
                    StartTrackingChanges();

                    // Only set when launching and watching both succeed; any exception above is
                    // swallowed and leaves the flag unchanged.
                    m_product.ConfigWorkbookOpenedThisSession = true;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Chooses the file to open in this order: a copy already opened this session, then a local
        /// file whose hash matches the server attachment, then a fresh download, and finally the
        /// product template when there is no attachment or the download fails.
        /// </summary>
        private async Task<string> PrepareConfigFile()
        {
            var path = GetTempConfigFilePath(m_product); //expected by default

            //Local file already in the right place for this session, open from there
            //even if user closed excel previously. 
            if (m_product.ConfigWorkbookOpenedThisSession && File.Exists(path)) return path;

            bool recreateFile = true;
            bool fileAlreadyExists = File.Exists(path);

            Attachment onlineAttachment = await ConfigExistsOnline();

            if (onlineAttachment != null)
            {
                if (fileAlreadyExists)
                {
                    try
                    {
                        // ReadWrite sharing lets this read succeed while the spreadsheet
                        // application still holds the file open.
                        using (FileStream readStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The buffer covers the whole file, so the hash is computed over every
                            // byte. The int cast limits this to files under 2 GB.
                            byte[] bytes = new byte[readStream.Length];
                            //read the full stream
                            await readStream.ReadExactlyAsync(bytes.AsMemory(0, (int)readStream.Length));

                            string hash = bytes.HashFromBytes();
                            // Files count as the same only when the local hash string equals the
                            // attachment's Hash exactly. A read error skips this and forces a
                            // download.
                            if (hash == onlineAttachment.Hash)
                            {
                                //File already the same - leave recreation false
                                recreateFile = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //Problem with local file - just overwrite
                    }
                }

                if (recreateFile)
                {
                    Stream outputStream = null;

                    NotificationMessage notification =
                        Global.Session.AddNotification(new NotificationMessage("Fetching remote config file for editing"));

                    try
                    {
                        Stream remoteFile = await Global.APIClient.Attachments.Download(onlineAttachment.idAttachment);
                        // The whole remote file is buffered in memory first, so a failed download
                        // throws before FileMode.Create truncates the local file.
                        var downloaded = new MemoryStream();
                        await remoteFile.CopyToAsync(downloaded);
                        downloaded.Position = 0;
                        // FileShare.None makes this open throw if the file is open elsewhere;
                        // control then goes to the catch and the existing local file is kept.
                        using (outputStream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None)) //can never lock file since I'll overwrite always
                        {
                            await downloaded.CopyToAsync(outputStream);
                            await outputStream.FlushAsync();
                            outputStream.Close();
                        }

                        // Clearing the flag skips the template step below, because the downloaded
                        // file is now the one to open.
                        recreateFile = false;
                        notification.Remove();
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn(ex, "Error downloading online config for " + m_product.ProductName);
                        // The message matches what happens next: an existing file is kept because
                        // the template is written only when no file exists.
                        notification.Detail = "Unable to download remote file. " + (fileAlreadyExists
                            ? "Using local copy of config file"
                            : "Recreating config file from product template");
                        notification.RemoveAfter(5);
                    }
                    finally
                    {
                        outputStream?.Close();
                    }
                }
            }

            if (recreateFile)
            {
                path = GetTempConfigFilePath(m_product);
                // The template never overwrites an existing file, so a local copy whose hash
                // differed survives a failed download.
                if (!File.Exists(path)) await m_product.ConfigurationWorkbook.SaveToTempFile(path);

                // Stores only the file name; GetTempConfigFilePath later joins it to the config
                // folder.
                m_product.ConfigExcelPath = Path.GetFileName(path);
            }


            return path;
        }

        /// <summary>
        /// Returns null (meaning no server copy) when the product is unsaved (id 0), when saving
        /// workbooks is turned off, when the server reports not found, or on any other error, which
        /// is logged. Callers cannot tell these cases apart.
        /// </summary>
        private async Task<Attachment> ConfigExistsOnline()
        {
            try
            {
                if (m_product.idQuoteProduct == 0)
                {
                    return null;
                }

                if (!Global.RuntimeSettings.SaveConfigWorkbooks)
                {
                    return null;
                }

                return await Global.APIClient.Attachments.GetConfigWorkbookForProduct(m_product.idQuoteProduct);
            }
            catch (NotFoundException )
            {
                return null; //ignore
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error checking for online config for " + m_product.ProductName);
                return null;
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Watches the one config file by name within its folder. Editors often raise several
        /// Changed events for one save, and each event triggers a full reload. Also subscribes to
        /// QuoteClosed on the product's option parent, so Option must be non-null here.
        /// </summary>
        private void StartTrackingChanges()
        {
            m_watcher = new FileSystemWatcher();
            m_watcher.Path = Path.GetDirectoryName(m_configFile);
            m_watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
                                                            | NotifyFilters.FileName | NotifyFilters.Size;

            m_watcher.Filter = Path.GetFileName(m_configFile);
            m_watcher.EnableRaisingEvents = true;
            m_watcher.Changed += OnFileChanged;
            m_watcher.Renamed += OnFileRenamed;

            var quote = m_product.Option.Parent;
            quote.QuoteClosed += OnQuoteClosed;
        }

        /// <summary>
        /// Unsubscribes itself first so that a later QuoteClosed does not reach StopTrackingChanges
        /// again, then disposes the watcher.
        /// </summary>
        private void OnQuoteClosed(object sender, EventArgs e)
        {
            if (m_product != null && m_product.Option != null)
            {
                var quote = m_product.Option.Parent;
                quote.QuoteClosed -= OnQuoteClosed;
            }
            StopTrackingChanges();
        }

        /// <summary>
        /// Watcher events arrive on a background thread; the returned Task is not awaited, and
        /// UpdateProduct catches its own errors.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            UpdateProduct();
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            UpdateProduct();
        }

        private void StopTrackingChanges()
        {
            m_watcher.Dispose();
            m_watcher = null;
        }

        /// <summary>
        /// Converts column letters to an index with the Telerik NameConverter. Blank or unparseable
        /// names give -1, and that value is passed on for unmapped columns.
        /// </summary>
        private int ColIndex(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return -1;

            int colNum = -1;
            try
            {
                colNum = Telerik.Documents.Spreadsheet.Utilities.NameConverter.ConvertColumnNameToIndex(name);
            }
            catch (Exception)
            {
                //suppress
            }

            return colNum;
        }

        /// <summary>
        /// Produces a macro-free copy of the workbook in a new temp file and leaves the source file
        /// untouched. The returned path is the name from GetTempFileName with ".xlsx" appended,
        /// which is a different file from the empty .tmp that GetTempFileName creates.
        /// </summary>
        private string ConvertXLSMtoXSLX(string fileName)
        {

            byte[] bytes;
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                BinaryReader breader = new BinaryReader(file);
                bytes = breader.ReadBytes((int)file.Length);
            }

            // Copying the bytes into an empty MemoryStream keeps the stream resizable, which Save
            // needs when it writes the edited package back.
            using (MemoryStream mem = new MemoryStream())
            {
                mem.Write(bytes, 0, bytes.Length);

                using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument document =
                       DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(mem, true, new DocumentFormat.OpenXml.Packaging.OpenSettings { AutoSave = false }))
                {
                    // Changes the package content type to a plain workbook and removes the VBA
                    // project part.
                    document.ChangeDocumentType(DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
                    document.WorkbookPart.DeletePart(document.WorkbookPart.VbaProjectPart);

                    //5) Remove workbook protection
                    DocumentFormat.OpenXml.Packaging.WorkbookPart wb = document.WorkbookPart;
                    DocumentFormat.OpenXml.Spreadsheet.Workbook w = document.WorkbookPart.Workbook;
                    w.RemoveAllChildren<DocumentFormat.OpenXml.Spreadsheet.WorkbookProtection>();

                    //6) Remove worksheet protection
                    foreach (DocumentFormat.OpenXml.Packaging.WorksheetPart sheet in wb.WorksheetParts)
                    {
                        DocumentFormat.OpenXml.Spreadsheet.Worksheet ws = sheet.Worksheet;
                        ws.RemoveAllChildren<DocumentFormat.OpenXml.Spreadsheet.SheetProtection>();
                    }


                    //5) Remove all Print Area Defined Names
                    var elementsToRemove = new List<DocumentFormat.OpenXml.Spreadsheet.DefinedName>();
                    if (w.DefinedNames != null)
                    {
                        foreach (var definedName in w.DefinedNames)
                            if (definedName is DocumentFormat.OpenXml.Spreadsheet.DefinedName)
                            {
                                DocumentFormat.OpenXml.Spreadsheet.DefinedName dn = (DocumentFormat.OpenXml.Spreadsheet.DefinedName)definedName;
                                if (dn.Name == "_xlnm.Print_Area")
                                    elementsToRemove.Add(dn);
                            }

                        foreach (var refElement in elementsToRemove)
                        {
                            refElement.Remove();
                        }
                    }

                    document.Save();
                }

                var tempFile = Path.GetTempFileName() + ".xlsx";
                File.WriteAllBytes(tempFile, mem.ToArray());
                return tempFile;
            }
        }

        /// <summary>
        /// Reads the current bytes with ReadWrite sharing so the spreadsheet application can keep
        /// the file open. It loads them into a CalculationWorkbook, resolves each configured column
        /// letter, and fetches rows from ConfigRowStart. If the file is read mid-save, the failure
        /// is traced remotely, and a later change event reads the file again.
        /// </summary>
        private async Task UpdateProduct()
        {
            try
            {
                var fileToRead = m_configFile;

                byte[] bytes;
                using (FileStream file = new FileStream(fileToRead, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BinaryReader breader = new BinaryReader(file);
                    bytes = breader.ReadBytes((int)file.Length);
                }

                CalculationWorkbook calcWorkBook = new CalculationWorkbook();
                calcWorkBook.WorkbookContent.SetValue(bytes);
                await calcWorkBook.LoadWorkbook();

                var workbook = calcWorkBook.Workbook;

                if (calcWorkBook != null)
                {
                    var sheet = workbook.Worksheets.GetByName(m_product.ConfigSheet);
                    var nameCol = ColIndex(m_product.ConfigNameColumn);
                    var partCol = ColIndex(m_product.ConfigPartColumn);
                    var descCol = ColIndex(m_product.ConfigDescriptionColumn);
                    var qtyCol = ColIndex(m_product.ConfigQuantityColumn);
                    var priceCol = ColIndex(m_product.ConfigPriceColumn);
                    var monthlyCol = ColIndex(m_product.ConfigMonthlyColumn);
                    var onceOffCol = ColIndex(m_product.ConfigOnceOffColumn);
                    var markupPercentCol = ColIndex(m_product.ConfigMarkupPercentColumn);
                    var markupValueCol = ColIndex(m_product.ConfigMarkupValueColumn);
                    var discountPercentCol = ColIndex(m_product.ConfigDiscountPercentColumn);
                    var discountValueCol = ColIndex(m_product.ConfigDiscountValueColumn);

                    var parts = ConfigDialog.FetchProductRows(sheet, m_product.ConfigRowStart, nameCol, partCol, descCol, qtyCol,
                        priceCol, monthlyCol, onceOffCol, markupPercentCol, markupValueCol, discountPercentCol,
                        discountValueCol, false);

                    // The watcher callback runs off the UI thread, so the parts are applied
                    // through the application dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ConfigDialog.ProcessParts(m_product, parts, ConfigDialog.ImportStyle.AllRowsAccessories));
                }

            }
            catch (Exception ex)
            {
                Global.Session.RemoteLogTrace(ex);
            }
        }

    }
}

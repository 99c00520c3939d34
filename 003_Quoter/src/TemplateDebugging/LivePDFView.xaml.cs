/*
 * Holds the state behind a live PDF preview window and keeps the viewer's place across reloads.
 * Assigning a new PDFSource disposes the previous stream and, when one existed, raises
 * PDFSourceChanging. The window answers by copying page, zoom and scroll offsets into the Restore
 * fields, and it reapplies them when the viewer reports a changed document. The save command
 * exports the viewer's current document to an in-memory PDF on a background task, reads its form
 * fields and writes each name and value into the active quote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Quoter.Extensions;

namespace Quoter.TemplateDebugging
{
  public class LivePDFViewModel : ViewModel
  {
    internal event EventHandler PDFSourceChanging;
    internal int RestorePage;
    internal double RestoreHorizontalScroll;
    internal double RestoreVerticalScroll;
    internal double RestoreZoom;

    /// <summary>
    /// The setter compares references, so adding to or clearing this list in place raises no change
    /// notification; assign a new list to refresh bindings.
    /// </summary>
    private List<string> m_Messages = new List<string>();
    private Stream m_PDFSource;
    private string m_TemplateFilePath;
    private int _signingParticipantCount = 0;
    
    public List<string> Messages
    {
      get
      {
        return m_Messages;
      }
      set
      {
        if (m_Messages != value)
        {
          m_Messages = value;
          this.OnPropertyChanged("Messages");
        }
      }
    }

    public Stream PDFSource
    {
      get
      {
        return m_PDFSource;
      }
      set
      {
        if (m_PDFSource != value)
        {
          // The event is raised only when a previous stream is replaced, so the first document
          // loaded stores no position and RestorePage stays 0.
          if(m_PDFSource != null)
          {
            m_PDFSource.Dispose();
            m_PDFSource = null;
            if (PDFSourceChanging != null)
              PDFSourceChanging.RaiseOnUIThread(this, null);
          }

          m_PDFSource = value;
          this.OnPropertyChanged("PDFSource");
        }
      }
    }
    public string TemplateFilePath
    {
      get { return m_TemplateFilePath; }
      set { base.SetValue(ref m_TemplateFilePath, value, "TemplateFilePath"); }
    }
    public int SigningParticipantCount
    {
      get { return _signingParticipantCount; }
      set { base.SetValue(ref _signingParticipantCount, value, "SigningParticipantCount"); }
    }

    Telerik.Windows.Controls.DelegateCommand m_SaveFormFieldsCommand;
    public Telerik.Windows.Controls.DelegateCommand SaveFormFieldsCommand
    {
      get
      {
        if (m_SaveFormFieldsCommand == null)
          m_SaveFormFieldsCommand = new Telerik.Windows.Controls.DelegateCommand(SaveFormFieldsCommand_Execute, SaveFormFieldsCommand_CanExecute);
        return m_SaveFormFieldsCommand;
      }
    }

    private bool SaveFormFieldsCommand_CanExecute(object obj)
    {
      return true;
    }

    private void SaveFormFieldsCommand_Execute(object commandObject)
    {
      // The command parameter is expected to be the viewer itself; any other value, or a viewer
      // with no document, makes the command do nothing.
      var pdfViewer = commandObject as Telerik.Windows.Controls.RadPdfViewer;
      var doc = pdfViewer?.Document;
      if (doc is null)
        return;

      // Task.Run keeps the export and field parsing off the calling thread, and the command
      // returns before the quote is updated.
      Task.Run(async () => { await SavePDFFormFieldsToQuote(doc); });
    }
    private async Task SavePDFFormFieldsToQuote(Telerik.Documents.Fixed.Model.RadFixedDocument doc)
    {
      await Task.Yield();
      MemoryStream memStream = new MemoryStream();
      Telerik.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider provider = new Telerik.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
      provider.Export(doc, memStream, TimeSpan.FromSeconds(20));
      // Rewinds the exported stream so the form processor reads the PDF from its first byte.
      memStream.Seek(0, SeekOrigin.Begin);

      PDFFormProcessor.Processor procesor = new PDFFormProcessor.Processor();
      try
      {
        this.PDFSource.Seek(0, SeekOrigin.Begin);
        foreach (var item in procesor.GetFormFieldEntries(memStream, false))
        {
          Global.DocManager.ActiveQuote.SetFormItemValue(item.Name, item.Value);
        }
      }
      catch (Exception)
      {
      }
    }
  }

  /// <summary>
  /// Interaction logic for LivePDFView.xaml
  /// </summary>
  public partial class LivePDFView : Window
  {
    public LivePDFViewModel Model { get; private set; }

    public LivePDFView()
    {
      InitializeComponent();

      this.Model = this.DataContext as LivePDFViewModel;
      // This subscription is matched by the removal in Window_Unloaded, so the view model's event
      // stops referencing this window once it unloads.
      this.Model.PDFSourceChanging += StorePositionInformation;
    }

    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
      this.Model.PDFSourceChanging -= StorePositionInformation;
    }

    void StorePositionInformation(object sender, EventArgs args)
    {
      // Skipping page 0 keeps a viewer with no document from overwriting a saved position with
      // empty values.
      if(this.pdfViewer.CurrentPageNumber > 0)
      {
        this.Model.RestorePage = this.pdfViewer.CurrentPageNumber;
        this.Model.RestoreZoom = this.pdfViewer.ScaleFactor;
        this.Model.RestoreVerticalScroll = this.pdfViewer.VerticalScrollOffset;
        this.Model.RestoreHorizontalScroll = this.pdfViewer.HorizontalScrollOffset;
      }
    }

    private void OnDocument_Changed(object sender, Telerik.Windows.Documents.Fixed.DocumentChangedEventArgs e)
    {
      if (this.Model.RestorePage > 0)
      {
        // Example: with RestorePage 5 and a 3-page new document, the jump is skipped, yet zoom and
        // both scroll offsets below are still applied.
        if (this.pdfViewer.PagesCount >= this.Model.RestorePage)
          this.pdfViewer.GoToPage(this.Model.RestorePage);

        this.pdfViewer.ScaleFactor = this.Model.RestoreZoom;
        this.pdfViewer.ScrollToHorizontalOffset(this.Model.RestoreHorizontalScroll);
        this.pdfViewer.ScrollToVerticalOffset(this.Model.RestoreVerticalScroll);
      }
    }
  }
}

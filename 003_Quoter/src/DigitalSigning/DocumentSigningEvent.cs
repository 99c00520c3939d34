/*
 * Holds one entry of a document's signing history for display, and lets the user show its details
 * and save its document. DataAsString renders the JSON text in Data as indented name and value
 * lines through FormatPythonStyle, AppendToken and FormatPrimitive. DownloadDocumentCommand asks
 * GetDocumentStream for a stream. That stream comes from DownloadDocumentAsyncAction when one is
 * set, and otherwise from DownloadDocumentAsync, which fetches DownloadUrl over HTTP only for
 * DocumentAvailable events. The command then writes the stream to a file the user picks in a save
 * dialog.
 */
namespace Quoter.DigitalSigning;

using SytaBex.DocSigningInterface;
using CommonExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

/// <summary>
/// View model for a document signing event.
/// </summary>
public class DocumentSigningEvent : ViewModel, IDocumentSigningEvent
{
    private DateTime? _Timestamp;
    private string _UserName;
    private string _DocumentName;
    private string _RemoteDocumentId;
    private DocumentSigningEventType _EventType;
    private string _Message;
    private string _DetailedMessage;
    private string _Data;
    private bool _IsDetailsVisible;
    private string _DownloadUrl;
    private ICommand? _ToggleDetailsCommand;
    private ICommand? _DownloadDocumentCommand;

    public DateTime? Timestamp
    {
        get => this._Timestamp;
        set => this.SetValue(ref this._Timestamp, value, nameof(this.Timestamp));
    }

    public string UserName
    {
        get => this._UserName;
        set => this.SetValue(ref this._UserName, value, nameof(this.UserName));
    }

    public string DocumentName
    {
        get => this._DocumentName;
        set => this.SetValue(ref this._DocumentName, value, nameof(this.DocumentName));
    }

    /// <summary>
    /// Remote document identifier used by third-party signing systems.
    /// </summary>
    public string RemoteDocumentId
    {
        get => this._RemoteDocumentId;
        set => this.SetValue(ref this._RemoteDocumentId, value, nameof(this.RemoteDocumentId));
    }

    public DocumentSigningEventType EventType
    {
        get => this._EventType;
        set => this.SetValue(ref this._EventType, value, nameof(this.EventType));
    }

    public string Message
    {
        get => this._Message;
        set => this.SetValue(ref this._Message, value, nameof(this.Message));
    }

    public string DetailedMessage
    {
        get => this._DetailedMessage;
        set => this.SetValue(ref this._DetailedMessage, value, nameof(this.DetailedMessage));
    }

    public string Data
    {
        get => this._Data;
        set => this.SetValue(ref this._Data, value, nameof(this.Data));
    }

    public bool IsDetailsVisible
    {
        get => this._IsDetailsVisible;
        set => this.SetValue(ref this._IsDetailsVisible, value, nameof(this.IsDetailsVisible));
    }

    /// <summary>
    /// URL to download the document if available.
    /// </summary>
    public string DownloadUrl
    {
        get => this._DownloadUrl;
        set => this.SetValue(ref this._DownloadUrl, value, nameof(this.DownloadUrl));
    }

    /// <summary>
    /// Recomputed from Data on every read and has no field of its own; null or empty Data gives an
    /// empty string without any parse attempt.
    /// </summary>
    public string DataAsString
    {
        get
        {
            if (String.IsNullOrEmpty(this.Data))
            {
                return string.Empty;
            }

            try
            {
                return FormatPythonStyle(this.Data);
            }
            catch(Exception)
            {
                return this.Data; // Return raw data if formatting fails
            }
        }
    }

    /// <summary>
    /// Created on first access through ??= and reused afterwards; running it flips
    /// IsDetailsVisible.
    /// </summary>
    public ICommand ToggleDetailsCommand => this._ToggleDetailsCommand ??= new Prism.Commands.DelegateCommand(this.ToggleDetailsCommandExecute);

    private void ToggleDetailsCommandExecute()
    {
        this.IsDetailsVisible = !this.IsDetailsVisible;
    }

    /// <summary>
    /// Returns null when nothing can be downloaded. A set DownloadDocumentAsyncAction replaces the
    /// built-in download entirely and receives this event; DownloadDocumentAsync and its event type
    /// and URL checks run only when no action is set.
    /// </summary>
    internal async Task<Stream?> GetDocumentStream()
    {            
        Stream? returnStream;
        if(this.DownloadDocumentAsyncAction is not null)
            returnStream = await this.DownloadDocumentAsyncAction.Invoke(this);
        else
            returnStream = await this.DownloadDocumentAsync();
        return returnStream;
    }

    // DownloadDocumentCommand implementation
    public ICommand DownloadDocumentCommand => this._DownloadDocumentCommand ??= new Prism.Commands.DelegateCommand(async () =>
    {
        // The stream is fetched before any dialog opens, so a bad URL or HTTP failure reaches the
        // outer catch below. A null stream ends the command silently.
        try
        {
            var stream = await this.GetDocumentStream();
            {
                if (stream != null)
                {
                    // The dialog and file write run on the application's dispatcher thread, and
                    // the inner try catches errors from the dialog, the file creation and the
                    // copy.
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        try
                        {
                            var sfd = new Microsoft.Win32.SaveFileDialog()
                            {
                                FileName = this.DocumentName,
                                Filter = "PDF Files|*.pdf"
                            };
                            var result = sfd.ShowDialog();
                            // ShowDialog returns a nullable bool; only true saves, and false or
                            // null does nothing.
                            if (result == true)
                            {
                                // The using block closes the file before its path is passed to
                                // OpenFileInDefaultApp, so the copied bytes are flushed first.
                                using (var fileStream = System.IO.File.Create(sfd.FileName))
                                {
                                    await stream.CopyToAsync(fileStream);
                                }
                                sfd.FileName.OpenFileInDefaultApp();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error downloading document: " + ex.Message, "Download Error");
                        }

                    });
                    
                }
            }
        }
        catch (Exception ex)
        {
            // Show the error to the user
            MessageBox.Show("Error downloading document: " + ex.Message, "Download Error");
        }
    });

    // Delegate property for custom download logic
    public Func<IDocumentSigningEvent, Task<Stream?>>? DownloadDocumentAsyncAction { get; set; } = null;

    /// <summary>
    /// Formats a JSON string into an indented, readable form, similar to Python's
    /// json.dumps(data, indent=4) method.
    /// </summary>
    public static string FormatPythonStyle(string json)
    {
        JToken token = JToken.Parse(json);
        StringBuilder sb = new StringBuilder();

        // Example: {"a":1,"b":{"c":true},"d":[1,"x"]} becomes the line a: 1, then b:, then c: true
        // indented by four spaces, then d:, then [1,"x"] indented by four spaces.
        AppendToken(token, 0, sb);

        return sb.ToString();
    }

    /// <summary>
    /// Indents four spaces per level and never writes braces or quotes around property names. A
    /// container value goes one level deeper under its own "name:" line.
    /// </summary>
    private static void AppendToken(JToken token, int indent, StringBuilder sb)
    {
        string indentStr = new string(' ', indent * 4);

        switch (token.Type)
        {
            case JTokenType.Object:
                JObject obj = (JObject)token;
                foreach (var prop in obj.Properties())
                {
                    JToken value = prop.Value;
                    if (value.Type == JTokenType.Object || value.Type == JTokenType.Array)
                    {
                        // For containers, insert a newline after the colon and then indent the container.
                        sb.AppendLine($"{indentStr}{prop.Name}:");
                        AppendToken(value, indent + 1, sb);
                    }
                    else
                    {
                        // For primitives, print on the same line.
                        sb.Append($"{indentStr}{prop.Name}: {FormatPrimitive(value)}").AppendLine();
                    }
                }
                break;

            // The opening bracket sits at the current indent and primitive items follow inline,
            // joined by commas without spaces. A nested container item starts on a new line one
            // level deeper, so [{"a":1}] gives a [ line, an indented a: 1 line, and then ] at
            // column zero.
            case JTokenType.Array:
                JArray arr = (JArray)token;
                sb.Append($"{indentStr}[");
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    if (item.Type == JTokenType.Object || item.Type == JTokenType.Array)
                    {
                        sb.AppendLine();
                        AppendToken(item, indent + 1, sb);
                    }
                    else
                    {
                        sb.Append(FormatPrimitive(item));
                    }
                    // After a nested container the comma starts the next line, because the
                    // container already ended with a line break.
                    if (i < arr.Count - 1)
                        sb.Append(",");
                }
                sb.AppendLine("]");
                break;

            default:
                sb.Append($"{indentStr}{FormatPrimitive(token)}").AppendLine();
                break;
        }
    }

    /// <summary>
    /// Strings are wrapped in double quotes as they are, booleans become lower-case true or false,
    /// and JSON null becomes None. Numbers and every other token kind use Json.NET's compact text.
    /// </summary>
    private static string FormatPrimitive(JToken token) {
        return token.Type switch {
            JTokenType.String => $"\"{token.Value<string>()}\"",
            JTokenType.Integer => token.ToString(Formatting.None),
            JTokenType.Float => token.ToString(Formatting.None),
            JTokenType.Boolean => token.ToString().ToLower(),
            JTokenType.Null => "None",
            _ => token.ToString(Formatting.None),
        };
    }

   

    // returns null when the event does not carry a signed document
    public async Task<Stream?> DownloadDocumentAsync()
    {
        // Any other event type returns null, which DownloadDocumentCommand treats as nothing to
        // save.
        if (this.EventType == DocumentSigningEventType.DocumentAvailable)
        {
            // Attempt to download document from the provided DownloadUrl.
            if (Uri.TryCreate(this.DownloadUrl, UriKind.Absolute, out Uri? uri))
            {
                HttpClient httpClient = new HttpClient();
                // GetStreamAsync throws HttpRequestException for a non-success status, and that
                // message shows in the download error box.
                return await httpClient.GetStreamAsync(uri);
            }
            else
            {
                // Reached for a null, empty or relative DownloadUrl, because TryCreate requires an
                // absolute URI.
                throw new InvalidOperationException("Download URL is not valid.");
            }
        }

        return null;
    }
}

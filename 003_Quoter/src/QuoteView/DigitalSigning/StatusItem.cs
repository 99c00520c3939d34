/*
 * Row model for one signing status entry: built from a stored DataItem, it copies that item's
 * properties and, when DataType names DocumentSigningEvent, parses the JSON Data into an event to
 * fill user, document, status and a local timestamp. Only IsDetailsVisible raises PropertyChanged,
 * so a bound view can show or hide the event's payload through the toggle command. DataAsString
 * renders that payload as indented, Python-like text by recursing through the JSON tokens, and
 * returns the raw JSON when formatting throws.
 */
using SytaBex.Models;
using SytaBex.Models.DocumentSigning;
using SytaBex.Models.Plugins;
using CommonExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;

namespace Quoter.QuoteView.DigitalSigning
{
    public class StatusItem: DataItem,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public StatusItem()
        {
        }

        public StatusItem(DataItem sourceItem)
        {
            sourceItem.CopyProperties(this);
            // Only items whose DataType equals "DocumentSigningEvent" are parsed; any other item
            // keeps the default Status and its construction-time EventTimestamp.
            if(sourceItem.DataType == nameof(DocumentSigningEvent))
            {
                try
                {
                    _event = JsonConvert.DeserializeObject<DocumentSigningEvent>(sourceItem.Data);
                    this.UserName = _event.UserName;
                    this.DocumentName = _event.DocumentName;
                    this.Status = _event.EventType;
                    // Converted to local time for display.
                    this.EventTimestamp = _event.Timestamp.ToLocalTime();
                }
                catch (Exception)
                {
                }
            }
        }
        private ICommand _ToggleDetailsCommand;
        public ICommand ToggleDetailsCommand
        {
            get
            {
                // If doesn't already exist, then create it
                return _ToggleDetailsCommand ?? (_ToggleDetailsCommand = new DelegateCommand(this.ToggleDetailsCommandExecute));
            }
        }

        private bool _IsDetailsVisible;
        private DocumentSigningEvent _event;

        private void ToggleDetailsCommandExecute()
        {
            this.IsDetailsVisible = !this.IsDetailsVisible;
        }
        public bool IsDetailsVisible
        {
            get => _IsDetailsVisible;
            set
            {
                _IsDetailsVisible = value;
                OnPropertyChanged(nameof(IsDetailsVisible));
            }
        }

        /// <summary>
        /// Defaults to the UTC time of construction; only items filled from an event get a
        /// local-time value.
        /// </summary>
        public DateTime? EventTimestamp { get; set; } = DateTime.UtcNow;
        public DocumentSigningEventType Status { get; set; }
        public string UserName { get; set; }
        public string DocumentName { get; set; }

        public string DataAsString
        {
            get
            {
                // No parsed event, or an event with empty Data, gives an empty string.
                if (string.IsNullOrEmpty(_event?.Data)) return string.Empty;

                try
                {
                    return FormatPythonStyle(_event.Data);
                }
                catch (Exception)
                {
                    return _event.Data; // fallback: raw JSON
                }
            }
        }
        /// <summary>
        /// Object properties print as "name: value" lines; for {"a":1,"b":{"c":null}} the output is
        /// "a: 1", then "b:", then "    c: None".
        /// </summary>
        public static string FormatPythonStyle(string json)
        {
            var token = JToken.Parse(json);
            var sb = new StringBuilder();
            AppendToken(token, 0, sb);
            return sb.ToString();
        }

        private static void AppendToken(JToken token, int indent, StringBuilder sb)
        {
            // Four spaces per nesting level.
            string padding = new string(' ', indent * 4);

            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = (JObject)token;
                    foreach (var prop in obj.Properties())
                    {
                        var val = prop.Value;
                        // A nested object or array gets a "name:" header line, and its contents
                        // follow one level deeper.
                        if (val.Type == JTokenType.Object || val.Type == JTokenType.Array)
                        {
                            sb.AppendLine($"{padding}{prop.Name}:");
                            AppendToken(val, indent + 1, sb);
                        }
                        else
                        {
                            sb.Append($"{padding}{prop.Name}: {FormatPrimitive(val)}").AppendLine();
                        }
                    }
                    break;

                case JTokenType.Array:
                    var arr = (JArray)token;
                    // Primitive elements stay on one line separated by commas, so [1,"x",true]
                    // prints as [1,"x",true] followed by a line break; a nested element starts on
                    // a new line at the next indent.
                    sb.Append($"{padding}[");
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var val = arr[i];
                        if (val.Type == JTokenType.Object || val.Type == JTokenType.Array)
                        {
                            sb.AppendLine();
                            AppendToken(val, indent + 1, sb);
                        }
                        else
                        {
                            sb.Append(FormatPrimitive(val));
                        }
                        if (i < arr.Count - 1) sb.Append(",");
                    }
                    sb.AppendLine("]");
                    break;

                default:
                    // If someone passes a primitive directly
                    sb.Append($"{padding}{FormatPrimitive(token)}").AppendLine();
                    break;
            }
        }

        private static string FormatPrimitive(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.String:
                    // Strings are wrapped in double quotes as they stand.
                    return "\"" + token.Value<string>() + "\"";
                case JTokenType.Integer:
                    return token.ToString(Formatting.None);
                case JTokenType.Float:
                    return token.ToString(Formatting.None);
                case JTokenType.Boolean:
                    // Booleans print as lowercase true or false.
                    return token.ToString().ToLower();
                case JTokenType.Null:
                    // JSON null prints as None, in the Python style.
                    return "None";
                default:
                    // Any other token type prints as compact JSON text.
                    return token.ToString(Formatting.None);
            }
        }
    }
}

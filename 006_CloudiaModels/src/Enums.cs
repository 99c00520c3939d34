/*
 * Lists run states; names are lowercase with underscores, so string enum converters emit them
 * exactly as written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace CloudiaModels
{
    public class Enums
    {
        public enum RunStatus
        {
            queued,
            in_progress,
            requires_action,
            cancelling,
            cancelled,
            failed,
            completed,
            expired
        }
    }
}

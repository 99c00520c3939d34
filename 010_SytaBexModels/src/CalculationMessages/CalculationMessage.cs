/*
 * Describes one message raised during a calculation, with a key, text, type, group and
 * description, and renders itself as a JSON-shaped text block.
 */
using System;

namespace SytaBex.Models.CalculationMessages
{
    public class CalculationMessage
    {
        public string Key { get; set; }
        public string Message { get; set; }
        public CalcMessageType MessageType { get; set; }
        public string Group { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Set to the UTC time when the object is constructed unless a caller overwrites it.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;

        public override string ToString()
        {
            return $"{{\n\t\"Key\": \"{Key}\",\n\t\"Message\": \"{Message}\",\n\t\"MessageType\": \"{MessageType}\",\n\t\"Group\": \"{Group}\",\n\t\"Description\": \"{Description}\",\n\t\"TimeStamp\": \"{TimeStamp}\"\n}}";
        }
    }
}

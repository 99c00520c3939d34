/*
 * Gives data objects round-trip conversion to JSON through Newtonsoft.Json and to XML through
 * XmlSerializer. Instance methods serialize the object itself, and the static generic counterparts
 * rebuild a T from text. The internal contract resolver is used only by FromJson, and
 * GenericObjectToJson handles arbitrary objects, skipping reference loops and optionally checking
 * nesting depth.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace DataObjects
{
    public class DataObjectBase
    {

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static T FromJson<T>(string jsonString)
        {
            // Unknown JSON members are skipped, and explicit nulls are not assigned, so a member
            // keeps its initial value. For example, SavedProductIDs.Children stays an empty list
            // when the JSON has null.
            return JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new JsonSerializableContractResolver()
            });
        }

        public string ToXml()
        {
            var xmlString = new StringBuilder();
            // It uses GetType() rather than the static type, so a derived class such as
            // DetailedUser is written with all its own members.
            var xmlSerializer = new XmlSerializer(GetType());

            using (var stringWriter = new StringWriter(xmlString))
            {
                xmlSerializer.Serialize(stringWriter, this);
            }

            return xmlString.ToString();
        }

        public static T FromXml<T>(string xmlString)
        {
            var deserialized = default(T);
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var stringReader = new StringReader(xmlString))
            {
                deserialized = (T) xmlSerializer.Deserialize(stringReader);
            }

            return deserialized;
        }
        public static string GenericObjectToJson(object o)
        {
            return JsonConvert.SerializeObject(o, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });
        }
        public static string GenericObjectToJson(object o, int maxDepth)
        {
            var json = JsonConvert.SerializeObject(o, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                MaxDepth = maxDepth
            });
            // The parsed result is thrown away. The parse is there so that output nested deeper
            // than maxDepth throws a JsonReaderException instead of being returned.
            JsonConvert.DeserializeObject(json, new JsonSerializerSettings { MaxDepth = maxDepth });
            return json;
        }
    }

    internal class JsonSerializableContractResolver : DefaultContractResolver
    {
        internal JsonSerializableContractResolver()
        {
            // With this set, a type that implements ISerializable is read through its public
            // members instead of its serialization constructor.
            IgnoreSerializableInterface = true;
        }
    }
}

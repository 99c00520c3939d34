/*
 * Newtonsoft contract resolver that serializes ISerializable types through their members instead
 * of that interface.
 */
using Newtonsoft.Json.Serialization;

namespace APIModels.Base
{
    class JsonSerializableContractResolver : DefaultContractResolver
    {
        internal JsonSerializableContractResolver()
        {
            IgnoreSerializableInterface = true;
        }
    }
}

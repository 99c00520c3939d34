/*
 * Turns a list of named values into a signed byte array and back. EncodeData writes an entry
 * count, then each name followed by a value tagged with a one-byte type code, recursing into
 * nested sets, dictionaries, arrays and lists. It then appends a 32-byte HMAC-SHA256 of that
 * payload under Key. The decoding constructor splits off the last 32 bytes and compares them with
 * a fresh signature of the rest. Only if they match does it read the entries back through
 * ReadParameters and ReadValue, which must consume bytes in exactly the order WriteParameters and
 * WriteValue produced them. Any failure replaces the contents with the error pair and clears
 * Valid.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace SecCom
{
    /// <summary>
    /// The named parameters sent to and returned by the Quoter SOAP service (SWWebParam.Data).
    /// EncodeData writes them in a typed binary form and signs them with HMAC-SHA256 under Key,
    /// so a changed message fails to decode; the decoding constructor checks the signature
    /// and rebuilds the values with their collection types (List, array, Dictionary, nested
    /// EncodedParam). A reply carries "_Error" and "_Return" when the service failed.
    /// </summary>
    public class EncodedParam
    {
        /// <summary>
        /// Output length of HMAC-SHA256 in bytes; the signature always occupies the final 32 bytes
        /// of encoded data.
        /// </summary>
        private const int SignatureLength = 32;

        /// <summary>
        /// The numeric value of each member is the tag on the wire, so inserting or reordering
        /// members changes how existing data decodes.
        /// </summary>
        private enum TypeCode : byte
        {
            /// <summary>
            /// Object is never written as a value tag; it appears only as the recorded element, key
            /// or value type of a collection whose type has no code of its own.
            /// </summary>
            Null, Object, String, Bool, Byte, Int16, Int32, Int64, Single, Double, Decimal, DateTime, Guid, TimeSpan,
            Bytes, EncodedParam, Array, List, Dictionary
        }

        /// <summary>
        /// Insertion order is encoding order; ReadParameters appends here directly, bypassing the
        /// indexer's name lookup.
        /// </summary>
        private readonly List<Param> _parameters = new List<Param>();

        /// <summary>
        /// A new parameter set with a new random key.
        /// </summary>
        public EncodedParam() : this(Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)))
        {
        }

        /// <summary>
        /// A new parameter set signed with the given key (e.g. the user block of a request, which
        /// shares the request's key).
        /// </summary>
        public EncodedParam(string key)
        {
            // The same key signs in EncodeData and verifies in the decoding constructor, so both
            // sides must hold it.
            Key = key;
            Valid = true;
        }

        /// <summary>
        /// Decodes data written by EncodeData under key. Data that is missing, altered or signed
        /// with another key gives an invalid parameter set that reports an error.
        /// </summary>
        public EncodedParam(byte[] data, string key) : this(key)
        {
            try
            {
                // Anything shorter than a signature cannot be valid, e.g. an empty array fails
                // here before any parsing.
                if (data == null || data.Length < SignatureLength)
                    throw new InvalidDataException("No parameter data received.");

                // payload is a copy of everything but the trailing 32 bytes; signature is only a
                // view over those bytes.
                var payload = data.AsSpan(0, data.Length - SignatureLength).ToArray();
                var signature = data.AsSpan(data.Length - SignatureLength);
                // The signature is checked before any byte is parsed, so unverified data never
                // reaches the reader; FixedTimeEquals takes the same time wherever the bytes
                // differ.
                if (!CryptographicOperations.FixedTimeEquals(Sign(payload, key), signature))
                    throw new InvalidDataException("The parameter data could not be verified.");

                // UTF-8 matches the writer, so length-prefixed strings read back unchanged.
                using var reader = new BinaryReader(new MemoryStream(payload), Encoding.UTF8);
                ReadParameters(reader, this);
            }
            catch (Exception ex)
            {
                // Entries read before the exception are dropped, so a failed set holds only the
                // two error entries.
                Valid = false;
                _parameters.Clear();
                // IsError and ReturnValue read these two names, so a failed decode looks like an
                // error reply from the service.
                this["_Error"] = true;
                this["_Return"] = ex.Message;
            }
        }

        public string Key { get; }

        /// <summary>
        /// False when decoding failed (missing data or a bad signature).
        /// </summary>
        public bool Valid { get; private set; }

        public List<Param> Parameters => _parameters;

        /// <summary>
        /// The value of the named parameter, or null when it is not present. Setting a name that
        /// is present replaces its value.
        /// </summary>
        public object this[string name]
        {
            // Names are compared case-sensitively and the first match wins.
            get => _parameters.FirstOrDefault(p => p.Name == name)?.Value;
            set
            {
                // Replacing in place keeps the parameter at its original position in the encoding
                // order.
                var existing = _parameters.FirstOrDefault(p => p.Name == name);
                if (existing != null)
                    existing.Value = value;
                else
                    _parameters.Add(new Param(name, value));
            }
        }

        public EncodedParam Add(string name, object value)
        {
            // Returning this allows chaining, e.g. new EncodedParam(key).Add("a", 1).Add("b",
            // "x").
            this[name] = value;
            return this;
        }

        /// <summary>
        /// True only when _Error holds a boolean true; a missing entry or a value of another type
        /// gives false.
        /// </summary>
        public bool IsError => this["_Error"] is bool b && b;

        public object ReturnValue => this["_Return"];

        /// <summary>
        /// The parameters in their typed binary form followed by their signature under Key.
        /// </summary>
        public byte[] EncodeData()
        {
            // The writer leaves the stream open, so disposing it flushes its output and ToArray
            // still sees every byte.
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
                WriteParameters(writer, this);

            var payload = stream.ToArray();
            var signature = Sign(payload, Key);
            // The layout is payload then signature; e.g. a 50-byte payload gives 82 bytes of data.
            var data = new byte[payload.Length + signature.Length];
            payload.CopyTo(data, 0);
            signature.CopyTo(data, payload.Length);
            return data;
        }

        private static byte[] Sign(byte[] payload, string key)
        {
            // The UTF-8 bytes of the key string are the HMAC key.
            return HMACSHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty), payload);
        }

        private static void WriteParameters(BinaryWriter writer, EncodedParam param)
        {
            // Int32 count prefix; ReadParameters reads exactly this many name and value pairs.
            writer.Write(param._parameters.Count);
            foreach (var p in param._parameters)
            {
                // A null name is written as an empty string, so it decodes as an empty name, not
                // null.
                writer.Write(p.Name ?? string.Empty);
                WriteValue(writer, p.Value);
            }
        }

        private static void ReadParameters(BinaryReader reader, EncodedParam param)
        {
            // Nested sets use the same count-then-pairs layout with no signature of their own;
            // only the outer data is signed.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                param._parameters.Add(new Param(name, ReadValue(reader)));
            }
        }

        /// <summary>
        /// Enums map through their underlying type, so an int-based enum is written as Int32 and
        /// reads back as a plain int. Any type not listed gives Object, which WriteValue then
        /// treats as a collection or rejects.
        /// </summary>
        private static TypeCode CodeOf(Type type)
        {
            if (type.IsEnum) type = Enum.GetUnderlyingType(type);
            if (type == typeof(string)) return TypeCode.String;
            if (type == typeof(bool)) return TypeCode.Bool;
            if (type == typeof(byte)) return TypeCode.Byte;
            if (type == typeof(short)) return TypeCode.Int16;
            if (type == typeof(int)) return TypeCode.Int32;
            if (type == typeof(long)) return TypeCode.Int64;
            if (type == typeof(float)) return TypeCode.Single;
            if (type == typeof(double)) return TypeCode.Double;
            if (type == typeof(decimal)) return TypeCode.Decimal;
            if (type == typeof(DateTime)) return TypeCode.DateTime;
            if (type == typeof(Guid)) return TypeCode.Guid;
            if (type == typeof(TimeSpan)) return TypeCode.TimeSpan;
            if (type == typeof(byte[])) return TypeCode.Bytes;
            if (type == typeof(EncodedParam)) return TypeCode.EncodedParam;
            return TypeCode.Object;
        }

        /// <summary>
        /// The inverse of CodeOf, used for collection types. Object and collection codes become
        /// object, so e.g. a List&lt;List&lt;int&gt;&gt; reads back as a List&lt;object&gt; holding
        /// List&lt;int&gt; items.
        /// </summary>
        private static Type TypeOf(TypeCode code)
        {
            return code switch
            {
                TypeCode.String => typeof(string),
                TypeCode.Bool => typeof(bool),
                TypeCode.Byte => typeof(byte),
                TypeCode.Int16 => typeof(short),
                TypeCode.Int32 => typeof(int),
                TypeCode.Int64 => typeof(long),
                TypeCode.Single => typeof(float),
                TypeCode.Double => typeof(double),
                TypeCode.Decimal => typeof(decimal),
                TypeCode.DateTime => typeof(DateTime),
                TypeCode.Guid => typeof(Guid),
                TypeCode.TimeSpan => typeof(TimeSpan),
                TypeCode.Bytes => typeof(byte[]),
                TypeCode.EncodedParam => typeof(EncodedParam),
                _ => typeof(object)
            };
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                // Null carries only its tag, with no payload.
                writer.Write((byte)TypeCode.Null);
                return;
            }

            var type = value.GetType();
            var code = CodeOf(type);
            if (code != TypeCode.Object)
            {
                // The enum is converted to its underlying number so the casts below match; e.g. an
                // int-based enum value 3 is written as Int32 3.
                if (type.IsEnum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(type));
                writer.Write((byte)code);
                switch (code)
                {
                    case TypeCode.String: writer.Write((string)value); break;
                    case TypeCode.Bool: writer.Write((bool)value); break;
                    case TypeCode.Byte: writer.Write((byte)value); break;
                    case TypeCode.Int16: writer.Write((short)value); break;
                    case TypeCode.Int32: writer.Write((int)value); break;
                    case TypeCode.Int64: writer.Write((long)value); break;
                    case TypeCode.Single: writer.Write((float)value); break;
                    case TypeCode.Double: writer.Write((double)value); break;
                    case TypeCode.Decimal: writer.Write((decimal)value); break;
                    // ToBinary keeps the DateTime's Kind, which FromBinary restores.
                    case TypeCode.DateTime: writer.Write(((DateTime)value).ToBinary()); break;
                    // Always 16 bytes, matching ReadBytes(16) in ReadValue.
                    case TypeCode.Guid: writer.Write(((Guid)value).ToByteArray()); break;
                    case TypeCode.TimeSpan: writer.Write(((TimeSpan)value).Ticks); break;
                    case TypeCode.Bytes:
                        var bytes = (byte[])value;
                        // Byte arrays get one Int32 length prefix instead of a tag per element.
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                        break;
                    // The nested set is inlined without its own key or signature.
                    case TypeCode.EncodedParam: WriteParameters(writer, (EncodedParam)value); break;
                }
            }
            else if (value is IDictionary dictionary)
            {
                // E.g. a Dictionary<string,int> records the String and Int32 codes, then each key
                // and value with its own tag. Non-generic dictionaries record object for both.
                var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                writer.Write((byte)TypeCode.Dictionary);
                writer.Write((byte)CodeOf(args[0]));
                writer.Write((byte)CodeOf(args[1]));
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(writer, entry.Key);
                    WriteValue(writer, entry.Value);
                }
            }
            else if (value is Array array)
            {
                // Arrays also implement IList, so they are matched here before the IList branch;
                // otherwise they would decode as lists. A byte[] never gets here because CodeOf
                // has already given it Bytes.
                writer.Write((byte)TypeCode.Array);
                writer.Write((byte)CodeOf(type.GetElementType()));
                writer.Write(array.Length);
                foreach (var item in array)
                    WriteValue(writer, item);
            }
            else if (value is IList list)
            {
                writer.Write((byte)TypeCode.List);
                // Non-generic lists record object as the element type and decode as List<object>.
                writer.Write((byte)CodeOf(type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object)));
                writer.Write(list.Count);
                foreach (var item in list)
                    WriteValue(writer, item);
            }
            else
            {
                // Any other type, such as a custom class, makes EncodeData throw.
                throw new NotSupportedException($"A parameter of type {type.FullName} cannot be encoded.");
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            // The tag comes first and decides how many payload bytes follow.
            var code = (TypeCode)reader.ReadByte();
            switch (code)
            {
                case TypeCode.Null: return null;
                case TypeCode.String: return reader.ReadString();
                case TypeCode.Bool: return reader.ReadBoolean();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Decimal: return reader.ReadDecimal();
                case TypeCode.DateTime: return DateTime.FromBinary(reader.ReadInt64());
                case TypeCode.Guid: return new Guid(reader.ReadBytes(16));
                case TypeCode.TimeSpan: return new TimeSpan(reader.ReadInt64());
                case TypeCode.Bytes: return reader.ReadBytes(reader.ReadInt32());
                case TypeCode.EncodedParam:
                    // The cast picks the key constructor; the nested set gets a null Key because
                    // the outer signature already covered its bytes.
                    var nested = new EncodedParam((string)null);
                    ReadParameters(reader, nested);
                    return nested;
                case TypeCode.Dictionary:
                    {
                        var keyType = TypeOf((TypeCode)reader.ReadByte());
                        var valueType = TypeOf((TypeCode)reader.ReadByte());
                        // The dictionary is built by reflection from the recorded codes; e.g.
                        // String and Int32 give Dictionary<string,int>. Assigning by indexer means
                        // a repeated key keeps its last value.
                        var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            var key = ReadValue(reader);
                            dictionary[key] = ReadValue(reader);
                        }
                        return dictionary;
                    }
                case TypeCode.Array:
                    {
                        var elementType = TypeOf((TypeCode)reader.ReadByte());
                        // The array is created with the recorded element type and length; SetValue
                        // stores each decoded value in order.
                        var array = Array.CreateInstance(elementType, reader.ReadInt32());
                        for (int i = 0; i < array.Length; i++)
                            array.SetValue(ReadValue(reader), i);
                        return array;
                    }
                case TypeCode.List:
                    {
                        var elementType = TypeOf((TypeCode)reader.ReadByte());
                        // Builds a List<T> of the recorded element type, e.g. Int32 gives
                        // List<int>.
                        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                            list.Add(ReadValue(reader));
                        return list;
                    }
                default:
                    // Any tag not handled above, including Object, lands here; the decoding
                    // constructor catches the exception and marks the set invalid.
                    throw new InvalidDataException($"Unknown parameter type {code}.");
            }
        }
    }
}

/*
 * Extension and static helpers for a WPF quoting application, grouped by the data they handle. The
 * SafeTo* conversions turn null, DBNull, blank strings and parse failures into a caller-supplied
 * default instead of throwing. Some route through SafeToString, and the generic ones through the
 * TB.ComponentModel IsConvertibleTo helpers. Image helpers share one path: resource paths, SQLite
 * blobs and drag-and-drop payloads are turned into a Uri or MemoryStream and passed to
 * TrySafeCreateBitmapImage, which retries once and freezes the result. The remaining helpers
 * marshal events onto the application dispatcher, clone WPF bindings onto a new source, and copy
 * matching properties between objects by reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using TB.ComponentModel;
using Telerik.Windows.DragDrop;

namespace Quoter.Extensions
{
    public static class MyExtensions
    {
        #region -- public --
        public static bool InDesignMode()
        {
            // Design mode is read from a freshly created DependencyObject, so the answer reflects
            // the hosting designer rather than any particular element.
            var o = new DependencyObject();
            return DesignerProperties.GetIsInDesignMode(o);
        }
        /// <summary>
        /// The extended object is not consulted; this overload only lets the check be written as a
        /// method call on any value.
        /// </summary>
        public static bool InDesignMode(this object o)
        {
            var x = new DependencyObject();
            return DesignerProperties.GetIsInDesignMode(x);
        }
        public static string SafeToString(this object o, string _default)
        {
            // DBNull.Value is treated like null, so a column read straight from a data reader
            // yields the supplied default.
            return (o == null || o == DBNull.Value) ? _default : o.ToString();
        }
        public static string SafeToString(this object o)
        {
            return (o == null || o == DBNull.Value) ? string.Empty : o.ToString();
        }
        public static DateTime SafeToDateTime(this object o)
        {
            return SafeToDateTime(o, DateTime.MinValue);
        }
        public static DateTime SafeToDateTime(this object o, DateTime _default)
        {
            try
            {
                // Null and DBNull are not tested here: SafeToString turns them into an empty
                // string, DateTime.Parse throws on it, and the catch returns the default.
                if (o is string && String.IsNullOrWhiteSpace((string)o)) return _default;
                // Parsing uses the current culture, so a string such as "03/04/2020" is read as
                // March or April depending on the machine's settings.
                return DateTime.Parse(o.SafeToString());
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static Int32 SafeToInt32(this object o)
        {
            return SafeToInt32(o, 0);
        }
        public static Int32 SafeToInt32(this object o, Int32 _default)
        {
            try
            {

                // Blank strings return the default before parsing, so the common empty-cell case
                // costs no exception.
                if (o is string && string.IsNullOrWhiteSpace((string)o)) return _default;
                // For example, "42" gives 42, while "4.2" (FormatException) and "3000000000"
                // (OverflowException) both end in the catch and give the default.
                return (o == null || o == DBNull.Value) ? _default : Int32.Parse(o.SafeToString());
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static Double SafeToDouble(this object o)
        {
            return SafeToDouble(o, 0.00);
        }
        public static Double SafeToDouble(this object o, Double _default)
        {
            try
            {
                if (o is string && string.IsNullOrWhiteSpace((string)o)) return _default;
                // Unlike the other SafeTo* methods this one parses with TryParse, so a bad string
                // such as "abc" yields the default without an exception.
                if (o == null || o == DBNull.Value) return _default;
                double result;
                return Double.TryParse(o.ToString(), out result) ? result : _default;
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static decimal SafeToDecimal(this object o, decimal defaultValue = 0)
        {
            // Goes through the culture-aware generic converter, so a string that fails in the
            // first attempt gets a second try with the invariant culture.
            return o.SafeCultureConvertTo<decimal>(defaultValue);
        }

        public static T SafeCultureConvertTo<T>(this object o, T defaultValue = default) 
        {
            // A value already of type T, such as a boxed decimal, is returned directly without any
            // conversion.
            if (o is T) return (T)o;
            T result;
            // The first attempt uses IsConvertibleTo without a culture argument; only if it fails
            // is the invariant culture tried, and only if both fail is defaultValue returned.
            if (o.IsConvertibleTo<T>(out result)) return result;
            if (o.IsConvertibleTo<T>(out result, CultureInfo.InvariantCulture)) return result;
            return defaultValue;
        }
        public static object SafeCultureConvertToType(this object o, Type destinationType, object defaultValue = null)
        {
            object result;
            // Same two-step order as SafeCultureConvertTo, but with no shortcut for a value
            // already of the target type; that case is left to IsConvertibleTo.
            if (o.IsConvertibleTo(destinationType, out result)) return result;
            if (o.IsConvertibleTo(destinationType, out result, CultureInfo.InvariantCulture)) return result;
            if (defaultValue != null) return defaultValue;
            // When both conversions fail and no default is given, this falls back to null for
            // void and reference types, and to the zero-initialised value for value types.
            if (destinationType == typeof(void))
            {
                return null;
            }
            else if (destinationType.IsValueType)
            {
                return Activator.CreateInstance(destinationType);
            }
            return null;
        }

        public static Boolean SafeToBool(this object o)
        {
            return SafeToBool(o, false);
        }
        public static Boolean SafeToBool(this object o, Boolean _default)
        {
            try
            {
                if (o is string && string.IsNullOrWhiteSpace((string)o)) return _default;
                // Boolean.Parse accepts only "true" or "false", in any letter case and with
                // surrounding whitespace, so "1" or "yes" throws and yields the default.
                return (o == null || o == DBNull.Value) ? _default : Boolean.Parse(o.SafeToString());
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static Int64 SafeToLong(this object o)
        {
            return o.SafeToLong(0);
        }
        public static Int64 SafeToLong(this object o, Int64 _default)
        {
            try
            {
                if (o is string && string.IsNullOrWhiteSpace((string)o)) return _default;
                // Same pattern as SafeToInt32 but over the 64-bit range, so "3000000000" parses
                // here instead of overflowing.
                return (o == null || o == DBNull.Value) ? _default : Int64.Parse(o.SafeToString());
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static float SafeToFloat(this object o)
        {
            return o.SafeToFloat(0);
        }
        public static float SafeToFloat(this object o, float _default)
        {
            try
            {
                if (o is string && string.IsNullOrWhiteSpace((string)o)) return _default;
                // float.Parse uses the current culture, so the decimal separator must match the
                // machine's settings or the default is returned.
                return (o == null || o == DBNull.Value) ? _default : float.Parse(o.SafeToString());
            }
            catch (Exception)
            {
                return _default;
            }
        }
        public static Boolean IsInteger(this object o)
        {
            Int32 temp;
            // Null becomes an empty string, which TryParse rejects, so null is never an integer;
            // surrounding whitespace such as " 42 " is accepted.
            return Int32.TryParse(o?.ToString() ?? "", out temp);
        }
        public static Boolean IsDouble(this object o)
        {
            double temp;
            // Same rule as IsInteger with double parsing in the current culture, so "1e3" and
            // "1,000.5" can both count as doubles.
            return Double.TryParse(o?.ToString() ?? "", out temp);
        }
        public static T SafeTo<T>(this object o)
        {
            return o.SafeTo(default(T));
        }
        public static T SafeTo<T>(this object o, T def)
        {
            try
            {
                T val;
                // A single conversion attempt with no invariant-culture retry; any exception from
                // the converter is swallowed and the default returned.
                if (o.IsConvertibleTo(out val)) return val;
                return def;
            }
            catch (Exception)
            {
                return def;
            }
        }

        public static T ToEnum<T>(this object o)
        {
            return o.ToEnum(default(T));
        }
        public static T ToEnum<T>(this object o, T def)
        {
            var val = def;
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings, so "2" gives the
                // value 2 even if no member has it; a non-enum T, null or an unknown name falls
                // through to def.
                val = (T)Enum.Parse(typeof(T), o.SafeToString());
            }
            catch (Exception)
            { }
            return val;
        }

        public static string GetEnumDescription(this Enum value)
        {
            // The value must be a single named member; GetField looks up the field by the text of
            // ToString, and the description attribute is returned when present, otherwise that
            // name.
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            var attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (attributes != null && attributes.Any())
            {
                return attributes.First().Description;
            }
            return value.ToString();
        }

        private const int SECOND = 1;
        private const int MINUTE = 60;
        private const int HOUR = 3600;
        private const int DAY = 86400;
        private const int MONTH = 2592000;

        #region -- Compressed String Conversions --
        public static String ToCompressedString(this double val)
        {
            // Values below 1000, including negatives, are shown whole with group separators;
            // larger ones are scaled by powers of 1000.
            if (val < 1000d) return $"{val:n0}";
            // The magnitude is the integer part of log base 1000, e.g. 12,345 gives 1.36 and so 1,
            // and 1,500,000 gives 2.06 and so 2.
            var mag = (int)(Math.Log(val) / Math.Log(1000d));
            // The scaled value gets at most one decimal and a suffix indexed by mag - 1, so 12,345
            // prints "12.3 k" and 1,500,000 prints "1.5 M".
            return String.Format(@"{0:#.#} {1}", val / Math.Pow(1000d, mag), "kMGTPE"[mag - 1]);
        }
        public static String ToCompressedString(this Int64 val)
        {
            // The Int64 version uses the same scaling as the double version; values under 1000 are
            // printed as plain digits without separators.
            if (val < 1000L) return $"{val}";
            var mag = (int)(Math.Log(val) / Math.Log(1000d));
            return String.Format(@"{0:#.#} {1}", val / Math.Pow(1000d, mag), "kMGTPE"[mag - 1]);
        }
        #endregion 
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }
        public static Dictionary<string, string> SplitToDictionaryOnComma(this string s)
        {
            var dictionaryItem = new Dictionary<string, string>();
            // Empty entries from doubled or trailing commas are dropped, but entries are not
            // trimmed, so "a, b" yields the keys "a" and " b".
            var options = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach(var option in options)
            {
                // Each entry is both key and value; a repeated entry, as in "a,b,a", makes
                // Dictionary.Add throw ArgumentException.
                dictionaryItem.Add(option, option);
            }
            return dictionaryItem;
        }
        
        public static string SafeValue(this XmlNode x)
        {
            // A missing node gives an empty string, and so does a node whose Value is null, such
            // as an element, via SafeToString.
            return (x != null) ? x.Value.SafeToString() : string.Empty;
        }

        public static string SafeInnerText(this XmlNode x)
        {
            return (x != null) ? x.InnerText.SafeToString() : string.Empty;
        }

        public static string SafeAttribute(this XmlNode x, String name)
        {
            // The null-conditional covers a missing attribute, so both an absent node and an
            // absent attribute yield an empty string.
            return (x != null) ? (x.Attributes[name]?.Value).SafeToString() : string.Empty;
        }

        public static bool IsValidXmlString(this string text)
        {
            try
            {
                // VerifyXmlChars returns its argument when every character is legal and throws
                // otherwise; the catch turns that, and any other failure, into false.
                return XmlConvert.VerifyXmlChars(text) != null;
            }
            catch
            {
                return false;
            }
        }

        public static string RemoveInvalidXmlChars(this string text)
        {
            // Null and empty input are returned unchanged rather than converted to an empty
            // string.
            if (string.IsNullOrEmpty(text)) return text;
            var validXmlChars = new StringBuilder(text.Length);
            // Characters are tested one UTF-16 unit at a time, and a lone surrogate is not a legal
            // XML char, so characters outside the Basic Multilingual Plane are dropped as well.
            foreach (char currentChar in text.Where(c => XmlConvert.IsXmlChar(c)))
            {
                validXmlChars.Append(currentChar);
            }
            return validXmlChars.ToString();
        }

        public static DateTime BeginningOfDay(this DateTime dt)
        {
            // Only the date parts are carried over, so the result has DateTimeKind.Unspecified
            // whatever the Kind of the input.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }
        public static DateTime EndOfDay(this DateTime dt)
        {
            // The result is 23:59:59 with zero milliseconds, so a time such as 23:59:59.500 on the
            // same day compares as later than it.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }

        public static string FuzzyRelativeTime(this DateTime dt)
        {
            try
            {
                // The relative text is measured against the local clock; any exception from the
                // library is turned into "unknown".
                return MomentSharp.Display.From(dt, DateTime.Now, true);
            }
            catch (Exception)
            {
                return "unknown";
            }
        }

        public static string FuzzyRelativeCalendar(this DateTime dt)
        {
            // Unlike FuzzyRelativeTime there is no catch here, so exceptions from the library
            // reach the caller.
            return MomentSharp.Display.Calendar(dt, DateTime.Now);
        }

        public static int GetBytesToStream(this System.Data.SQLite.SQLiteDataReader reader, ref Stream stream, int field)
        {
            // A NULL column writes nothing to the stream and returns 0.
            if (reader.IsDBNull(field)) return 0;

            // The writer is not disposed, because disposing a BinaryWriter would also close the
            // caller's stream.
            var writer = new BinaryWriter(stream);
            var offset = 0; // the offset within the blob
            const int chunkSize = 1024 * 16; //16k at a time 
            var currentChunkLen = 0; //size fo the blob being retrieved
            var buffer = new byte[chunkSize]; //holds the new bytes from the blob

            // Reads 16 KB chunks until one comes back short; a 40,000-byte blob reads 16,384,
            // 16,384 and 7,232 bytes, and a blob of an exact multiple of 16,384 ends with one
            // extra read of zero bytes.
            do
            {
                currentChunkLen = (int)reader.GetBytes(field, offset, buffer, 0, buffer.Length);
                writer.Write(buffer, 0, currentChunkLen);
                writer.Flush();
                offset += currentChunkLen;
            } while (currentChunkLen == chunkSize);
            // Returns the stream's whole length, which equals the blob size when the stream starts
            // empty, as it does in GetBytesExt.
            return (int)stream.Length;
        }
        
        public static int GetBytesExt(this System.Data.SQLite.SQLiteDataReader reader, ref Byte[] bytes, int field)
        {
            // The MemoryStream is also held in a Stream variable because the ref parameter of
            // GetBytesToStream must match the Stream type exactly.
            var newFile = new MemoryStream();
            Stream newFileX = newFile;
            var totalBytesReceived = reader.GetBytesToStream(ref newFileX, field);
            // The caller's array is replaced only when bytes were read, so on a NULL column it
            // keeps whatever it held before.
            if (totalBytesReceived > 0)
            {
                var snappedArr = newFile.ToArray();
                bytes = snappedArr;
            }
            return totalBytesReceived;
        }
        
        public static T GetDataContextObject<T>(this object element)
        {
            // The cast gives the argument the static type FrameworkElement, so this binds to the
            // overload below rather than calling itself; any non-FrameworkElement becomes null and
            // yields default(T).
            return MyExtensions.GetDataContextObject<T>(element as FrameworkElement);
        }

        public static T GetDataContextObject<T>(this FrameworkElement element)
        {
            // A missing element, a null DataContext and a DataContext of another type all give
            // default(T), which is null for reference types.
            if (element == null || element.DataContext == null) return default(T); 
            if (element.DataContext is T) return (T)element.DataContext;
            return default(T);
        }

        #region -- Utility Functions --

        public static BitmapImage LoadBitmapFromResource(string pathInApplication, Assembly assembly = null)
        {
            if (assembly == null)
            {
                // With no assembly given, the pack URI names the assembly of the method that
                // called this one.
                assembly = Assembly.GetCallingAssembly();
            }

            // A leading slash is dropped because the pack URI below already ends in a slash; an
            // empty path throws here on the first-character check.
            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }
            
            return TrySafeCreateBitmapImage(new Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/" + pathInApplication, UriKind.Absolute));
        }

        public static Uri ResourceUriFromPath(this string pathInApplication)
        {
            // In the designer the path is returned as a plain relative-or-absolute Uri instead of
            // a pack URI.
            bool isInDesignMode = DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
            if (isInDesignMode)
            {
                return new Uri(pathInApplication, UriKind.RelativeOrAbsolute);
            }

            // Unlike LoadBitmapFromResource, a leading slash in the path is kept as given.
            return new Uri("pack://application:,,,/" + Assembly.GetCallingAssembly().GetName().Name + ";component/" + pathInApplication, UriKind.Absolute);
        }

        public static BitmapImage TrySafeCreateBitmapImage(this Uri uriToImage)
        {
            // Two attempts are made: first preserving the pixel format, then with a fresh
            // BitmapImage that ignores the colour profile; if both throw the result is null.
            var bmi = new BitmapImage();
            try
            {
                try
                {
                    bmi.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the source is not held
                    // open afterwards.
                    bmi.CacheOption = BitmapCacheOption.OnLoad;
                    bmi.UriSource = uriToImage;
                    bmi.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // The download handlers are attached only on the first attempt; they matter
                    // when the Uri is remote and the image is still downloading after EndInit.
                    bmi.DownloadCompleted += bmi_DownloadCompleted;
                    bmi.DownloadFailed += bmi_DownloadFailed;
                    bmi.EndInit();
                }
                catch (Exception)
                {
                    try
                    {
                        // A new instance is needed because a BitmapImage cannot be re-initialised
                        // after EndInit has been called on it.
                        bmi = new BitmapImage();
                        bmi.BeginInit();
                        bmi.CacheOption = BitmapCacheOption.OnLoad;
                        bmi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        bmi.UriSource = uriToImage;
                        bmi.EndInit();
                    }
                    catch (Exception)
                    {
                        bmi = null;
                    }
                }
            }
            finally
            {
            }

            // Prevent leakage
            if (bmi != null && bmi.CanFreeze) bmi.Freeze();

            // A frozen image can be shared across threads; one still downloading reports CanFreeze
            // false and is frozen later by bmi_DownloadCompleted.
            return bmi;
        }

        public static BitmapImage TrySafeCreateBitmapImage(this MemoryStream memStream)
        {
            // The caller must position the stream at the start of the image data; only the retry
            // resets Position to 0.
            var bmi = new BitmapImage();
            try
            {
                try
                {
                    bmi.BeginInit();
                    // With OnLoad the stream is fully read during EndInit, so the caller may
                    // dispose it once this method returns.
                    bmi.CacheOption = BitmapCacheOption.OnLoad;
                    bmi.StreamSource = memStream;
                    bmi.EndInit();
                }
                catch (Exception)
                {
                    try
                    {
                        bmi = new BitmapImage();
                        bmi.BeginInit();
                        bmi.CacheOption = BitmapCacheOption.OnLoad;
                        bmi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        // The failed first attempt may have advanced the stream, so the retry
                        // rewinds it before decoding again.
                        memStream.Position = 0;
                        bmi.StreamSource = memStream;
                        bmi.EndInit();
                    }
                    catch (Exception)
                    {
                        bmi = null;
                    }
                }
            }
            finally
            {
            }

            // Prevent leakage
            if (bmi != null && bmi.CanFreeze) bmi.Freeze();

            return bmi;
        }

        static void bmi_DownloadCompleted(object sender, EventArgs e)
        {
            // WPF BUG: http://support.microsoft.com/kb/938416
            var bmi = sender as BitmapImage;
            // Freezes the image once its download finishes, which TrySafeCreateBitmapImage could
            // not do while the download was pending.
            if (bmi != null && bmi.CanFreeze) bmi.Freeze();
        }

        static void bmi_DownloadFailed(object sender, ExceptionEventArgs e)
        {
            int i = 0;
        }

        #endregion 

        internal static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector, OrderByDirection orderByDirection = OrderByDirection.Ascending)
        {
            // OrderBy is stable, so items with equal keys keep their relative order.
            var sorted = orderByDirection == OrderByDirection.Ascending ? source.OrderBy(keySelector) : source.OrderByDescending(keySelector);
            // The sorted order is captured as a list before any Move, so moving items does not
            // disturb the enumeration.
            var sortedList = sorted.ToList();

            foreach (var item in sortedList)
            {
                // Each Move puts the next sorted item at its final index; [c,a,b] becomes [a,c,b]
                // then [a,b,c], and the last move of c is from 2 to 2, raising Move notifications
                // rather than a reset.
                source.Move(source.IndexOf(item), sortedList.IndexOf(item));
            }
        }
        public static void AddRange<T>(this ObservableCollection<T> source, IEnumerable<T> items)
        {
            // Items are added one by one, so each raises its own CollectionChanged notification.
            foreach (var item in items)
            {
                source.Add(item);
            }
        }
        public static void OpenFileInDefaultApp(this string filePath)
        {
            // A null, empty or missing path returns silently without starting anything.
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;
            try
            {
                // UseShellExecute hands the file to the shell, which opens it with the application
                // associated with its type; any failure to start is swallowed.
                Process fileopener = new Process
                {
                    StartInfo = new ProcessStartInfo(filePath)
                    {
                        UseShellExecute = true
                    }
                };
                fileopener.Start();
            }
            catch (Exception)
            {
            }
        }
        public enum OrderByDirection { Ascending, Descending }
        public static IEnumerable<TSource> DistinctByExtension<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Evaluation is deferred and keeps the first element seen for each key; later elements
            // with the same key are skipped because HashSet.Add returns false for them.
            var knownKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (knownKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
        public static void WriteNode(this XmlWriter x, string node, object value)
        {
            x.WriteStartElement(node);
            // A null value writes an element with no content, which XmlWriter emits as a
            // self-closing tag.
            if (value != null) x.WriteValue(value);
            x.WriteEndElement();
        }
        public static BindingBase CloneBinding(this BindingBase bindingBase, object source)
        {
            // Only Binding, MultiBinding and PriorityBinding are handled; each branch builds a new
            // binding and copies the settings that type exposes.
            if (bindingBase is Binding)
            {
                var binding = bindingBase as Binding;

                // The new binding takes the given source instead of the original's, while
                // converters and other settings are shared by reference, not copied.
                var result = new Binding
                {
                    Source = source,
                    AsyncState = binding.AsyncState,
                    BindingGroupName = binding.BindingGroupName,
                    BindsDirectlyToSource = binding.BindsDirectlyToSource,
                    Converter = binding.Converter,
                    ConverterCulture = binding.ConverterCulture,
                    ConverterParameter = binding.ConverterParameter,
                    FallbackValue = binding.FallbackValue,
                    IsAsync = binding.IsAsync,
                    Mode = binding.Mode,
                    NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated,
                    NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated,
                    NotifyOnValidationError = binding.NotifyOnValidationError,
                    Path = binding.Path,
                    StringFormat = binding.StringFormat,
                    TargetNullValue = binding.TargetNullValue,
                    UpdateSourceExceptionFilter = binding.UpdateSourceExceptionFilter,
                    UpdateSourceTrigger = binding.UpdateSourceTrigger,
                    ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                    ValidatesOnExceptions = binding.ValidatesOnExceptions,
                    XPath = binding.XPath
                };

                // Validation rules are shared, so the same rule instances end up on both the
                // original and the clone.
                foreach (var item in binding.ValidationRules)
                {
                    result.ValidationRules.Add(item);
                }

                return result;
            }

            // A MultiBinding takes no source of its own; the source goes to each child binding,
            // which is cloned recursively.
            if (bindingBase is MultiBinding)
            {
                var binding = bindingBase as MultiBinding;

                var result = new MultiBinding
                {
                    BindingGroupName = binding.BindingGroupName,
                    Converter = binding.Converter,
                    ConverterCulture = binding.ConverterCulture,
                    ConverterParameter = binding.ConverterParameter,
                    FallbackValue = binding.FallbackValue,
                    Mode = binding.Mode,
                    NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated,
                    NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated,
                    NotifyOnValidationError = binding.NotifyOnValidationError,
                    StringFormat = binding.StringFormat,
                    TargetNullValue = binding.TargetNullValue,
                    UpdateSourceExceptionFilter = binding.UpdateSourceExceptionFilter,
                    UpdateSourceTrigger = binding.UpdateSourceTrigger,
                    ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                    ValidatesOnExceptions = binding.ValidatesOnExceptions
                };

                foreach (var item in binding.ValidationRules)
                {
                    result.ValidationRules.Add(item);
                }

                foreach (var item in binding.Bindings)
                {
                    result.Bindings.Add(CloneBinding(item, source));
                }

                return result;
            }

            if (bindingBase is PriorityBinding)
            {
                var binding = bindingBase as PriorityBinding;

                // Only four settings exist to copy here; the child bindings below carry the source
                // and the rest of the configuration.
                var result = new PriorityBinding
                {
                    BindingGroupName = binding.BindingGroupName,
                    FallbackValue = binding.FallbackValue,
                    StringFormat = binding.StringFormat,
                    TargetNullValue = binding.TargetNullValue
                };

                foreach (var item in binding.Bindings)
                {
                    result.Bindings.Add(CloneBinding(item, source));
                }

                return result;
            }

            // Any other BindingBase subtype is rejected with NotSupportedException.
            throw new NotSupportedException("Failed to clone binding");
        }


        internal static void RaiseOnUIThread(this EventHandler handler, object sender, EventArgs args)
        {
            if (handler != null)
            {
                // BeginInvoke queues the handler on the application dispatcher at Send priority
                // and returns at once; it requires Application.Current to be set.
                var op = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                   (Action)delegate
                   {
                       handler(sender, args);
                   });
            }
        }

        internal static void RaiseOnUIThread<T>(this EventHandler<T> handler, object sender, T args)
        {
            if (handler != null)
            {
                // Generic form of the asynchronous raise; the handler and arguments captured now
                // are the ones used when the queued call runs.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                   (Action)delegate
                   {
                       handler(sender, args);
                   });
            }
        }

        internal static void InvokeOnUIThread(this EventHandler handler, object sender, EventArgs args)
        {
            if (handler != null)
            {
                // Invoke blocks until the handler has run on the dispatcher thread, and exceptions
                // thrown by the handler come back to the caller.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                   (Action)delegate
                   {
                       handler(sender, args);
                   });
            }
        }

        internal static void InvokeOnUIThread<T>(this EventHandler<T> handler, object sender, T args)
        {
            if (handler != null)
            {
                // Generic form of the blocking raise; called from the UI thread at Send priority,
                // the handler runs directly.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                   (Action)delegate
                   {
                       handler(sender, args);
                   });
            }
        }

        internal static void RaiseOnUIThread(this QuoteSession.SessionEventHandler handler, object sender, QuoteSession.SessionEventArgs args)
        {
            if (handler != null)
            {
                // Same asynchronous dispatcher raise as above, for the session event handler type.
                var op = Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                   (Action)delegate
                   {
                       handler(sender, args);
                   });
            }
        }

        internal static BitmapImage GetDroppedBitmapImage(this Telerik.Windows.DragDrop.DragEventArgs args)
        {
            BitmapImage bitmap = null;

            // No formats means nothing usable was dropped, so null is returned.
            var formats = DragDropPayloadManager.GetFormats(args.Data);

            if (formats == null) return bitmap;
            // There is no catch here, so an unreadable base64 string or URI throws to the caller.
            try
            {
                // HTML content is checked first; otherwise the payload is treated as files from
                // the shell.
                if (formats.Contains("text/html")) // Drag from web browser
                {
                    var dataFromBrowser = DragDropPayloadManager.GetDataFromObject(args.Data, "text/html");
                    string htmlString = string.Empty;

                    if (dataFromBrowser is string)
                    {
                        htmlString = (string)dataFromBrowser;
                    }

                    if (dataFromBrowser is MemoryStream)
                    {
                        MemoryStream stream = (MemoryStream)dataFromBrowser;
                        byte[] bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, (int)stream.Length);

                        // UTF-16 text starting with an ASCII character has a zero second byte,
                        // e.g. '<' is 0x3C 0x00, which selects Unicode decoding; otherwise ASCII
                        // is used.
                        if (bytes[1] == 0)
                        {
                            // Unicode formmatted text html
                            htmlString = Encoding.Unicode.GetString(bytes);
                        }
                        else
                        {
                            // ASCII text html.
                            htmlString = Encoding.ASCII.GetString(bytes);
                        }
                    }

                    // Only the first img tag with a double-quoted src is used; group 1 holds the
                    // address.
                    var match = new Regex("<img[^>]+src=\"([^\"]*)\"").Match(htmlString);
                    if (match.Success)
                    {
                        string addressOfImage = match.Groups[1].Value;

                        // Inline data URIs carry the image itself, so the bytes after "base64,"
                        // are decoded and loaded from memory.
                        if (addressOfImage.StartsWith("data"))
                        {
                            // e.g. data:image/png;base64,iVBORw0KGgoAAAANSUhEUgA...
                            string base64 = addressOfImage.Substring(addressOfImage.IndexOf("base64,") + 7);
                            byte[] imageBytes = Convert.FromBase64String(base64);

                            bitmap = TrySafeCreateBitmapImage(new MemoryStream(imageBytes));
                        }
                        else
                        {
                            // Any other address is used as an absolute URI and loaded, possibly by
                            // download, through the Uri helper.
                            var uriFromBrowser = new Uri(match.Groups[1].Value);
                            bitmap = TrySafeCreateBitmapImage(uriFromBrowser);
                        }
                    }
                }
                else // Drag from Explorer or OS
                {
                    var dataFromExplorer = DragDropPayloadManager.GetDataFromObject(args.Data, DataFormats.FileDrop);

                    // Only the first dropped file is used, and only if it exists on disk.
                    if (dataFromExplorer != null && dataFromExplorer is string[] && File.Exists(((string[])dataFromExplorer)[0]))
                    {
                        string file = ((string[])dataFromExplorer)[0];
                        bitmap = TrySafeCreateBitmapImage(new Uri(file));
                    }
                    else // Handle the desktop
                    {
                        // Access the desktop image
                        var dataFromFileContents = DragDropPayloadManager.GetDataFromObject(args.Data, "FileContents");
                        // Dragged items that are not plain files can arrive as a FileContents
                        // stream, which is decoded directly.
                        if (dataFromFileContents != null && dataFromFileContents is MemoryStream)
                        {
                            MemoryStream stream = dataFromFileContents as MemoryStream;
                            bitmap = TrySafeCreateBitmapImage(stream);
                        }
                    }
                }
            }
            finally
            {
            }

            // Prevent leakage
            if (bitmap != null && bitmap.CanFreeze) bitmap.Freeze();

            return bitmap;
        }

        internal static bool IsInDesignMode(this DependencyObject o)
        {
            // Unlike InDesignMode, this asks the given object itself, so it can reflect that
            // element's designer context.
            return DesignerProperties.GetIsInDesignMode(o);
        }

        /// <summary>
        ///Copies a our object to another
        /// </summary>
        /// <param name="source">Source Quote</param>
        /// <param name="destination">Destiantion Quote</param>
        /// <param name="noReferenceTypes">Whether to include reference types</param>
        /// <exception cref="Exception"></exception>
        public static void CopyProperties(this object source, object destination, bool noReferenceTypes = false)
        {
            // Both objects must be non-null; a plain Exception is thrown otherwise.
            if (source == null || destination == null)
                throw new Exception("Source or/and Destination Objects are null");

            var typeDest = destination.GetType();
            var typeSrc = source.GetType();

            // Iterate the Properties of the destination instance and  
            // populate them from their source counterparts  
            var srcProps = typeSrc.GetProperties();
            // Public properties of the source are matched by name on the destination's type, and
            // each pair is copied only if it passes every check below.
            foreach (var srcProp in srcProps)
            {
                if (!srcProp.CanRead)
                {
                    continue;
                }

                var targetProperty = typeDest.GetProperty(srcProp.Name);
                if (targetProperty == null)
                {
                    continue;
                }
                if (!targetProperty.CanWrite)
                {
                    continue;
                }
                // A property whose setter exists but is private is skipped, even though reflection
                // could set it.
                if (targetProperty.GetSetMethod(true) != null && targetProperty.GetSetMethod(true).IsPrivate)
                {
                    continue;
                }
                // A property with no public setter or with a static setter is skipped.
                if (targetProperty.GetSetMethod() == null || (targetProperty.GetSetMethod().Attributes & MethodAttributes.Static) != 0)
                {
                    continue;
                }

                // When noReferenceTypes is true, only value-type and string properties are copied,
                // so nested objects and collections are left untouched.
                if (noReferenceTypes && !targetProperty.PropertyType.IsValueType && !targetProperty.PropertyType.IsPrimitive && targetProperty.PropertyType != typeof(string))
                {
                    continue;
                }

                // The destination type must accept the source type, e.g. an int source may fill an
                // object property but not the reverse; reference values are then copied as
                // references, not cloned.
                if (!targetProperty.PropertyType.IsAssignableFrom(srcProp.PropertyType))
                {
                    continue;
                }

                // Passed all tests, lets set the value  
                targetProperty.SetValue(destination, srcProp.GetValue(source, null), null);
            }
        }
        #endregion
    }

}

// Stand-in for Siberix.Graphics (the Siberix Report Writer's image and colour types).
using System.Globalization;

namespace Siberix.Graphics
{
    /// <summary>An image for the report; Stream gives its data from the start.</summary>
    public class Image
    {
        public Image(Stream stream)
        {
            var copy = new MemoryStream();
            if (stream.CanSeek) stream.Position = 0;
            stream.CopyTo(copy);
            copy.Position = 0;
            Stream = copy;
        }

        public Stream Stream { get; }
    }

    public struct Color
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        /// <summary>
        /// Reads "#rgb", "#rrggbb", "#aarrggbb" or a colour name; anything else throws FormatException.
        /// </summary>
        public static Color Parse(string text)
        {
            string s = text?.Trim() ?? throw new ArgumentNullException(nameof(text));
            if (s.StartsWith("#"))
            {
                string hex = s.Substring(1);
                if (hex.Length == 3)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                {
                    byte alpha = hex.Length == 8 ? (byte)(v >> 24) : (byte)255;
                    return new Color(alpha, (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                }
            }
            else
            {
                var named = System.Drawing.Color.FromName(s);
                if (named.IsKnownColor)
                    return new Color(named.A, named.R, named.G, named.B);
            }
            throw new FormatException($"'{text}' is not a colour");
        }
    }
}

/*
 * Holds a picture field's size settings and converts them to and from a comma-separated text of
 * five fields in the order MaxWidth, Width, MaxHeight, Height, Free. ToString writes exactly the
 * layout that FromText reads back.
 */
namespace QuoterTemplateProcessor
{
    public class PictureFieldDimensions
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool MaxWidth { get; set; }
        public bool MaxHeight { get; set; }
        public bool Free { get; set; }

        public static PictureFieldDimensions FromText(string text)
        {
            PictureFieldDimensions retVal = new PictureFieldDimensions();
            // Free stays true unless the text has a fifth field, while every other value stays
            // false or 0 when its field is missing.
            retVal.Free = true;

            if (text == null)
            {
                text = string.Empty;
            }

            // Empty entries are dropped, so later fields shift left: "true,,false,50" yields
            // MaxWidth true, Width 0 because "false" is not an int, and MaxHeight false because
            // "50" is not a bool.
            var split = text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // MaxWidth 0
            if (split.Length > 0)
            {
                bool blGood = false;
                // A failed parse sets the out value to false (or 0 for the int fields), so text
                // that cannot be parsed gives a default value and no exception is thrown.
                bool.TryParse(split[0], out blGood);
                retVal.MaxWidth = blGood;
            }

            // Width 1
            if (split.Length > 1)
            {
                int nWith = 0;
                int.TryParse(split[1], out nWith);
                retVal.Width = nWith;
            }

            // MaxHeight 2
            if (split.Length > 2)
            {
                bool blGood = false;
                bool.TryParse(split[2], out blGood);
                retVal.MaxHeight = blGood;
            }

            // Height 3
            if (split.Length > 3)
            {
                int nHeight = 0;
                int.TryParse(split[3], out nHeight);
                retVal.Height = nHeight;
            }

            // Free 4
            if (split.Length > 4)
            {
                bool blGood = false;
                bool.TryParse(split[4], out blGood);
                retVal.Free = blGood;
            }
            return retVal;
        }

        public override string ToString()
        {
            // The order matches the positions FromText reads, so with default values the result is
            // "False,0,False,0,True".
            var parts = new[]
            {
                MaxWidth.ToString(),
                    Width.ToString(),
                    MaxHeight.ToString(),
                    Height.ToString(),
                    Free.ToString()
            };

            var sbRetVal = new System.Text.StringBuilder();

            foreach (var str in parts)
            {
                sbRetVal.Append(str);
                sbRetVal.Append(',');
            }

            // Removes the trailing comma. The array always has five entries, so there is always
            // one to remove.
            sbRetVal.Remove(sbRetVal.Length - 1, 1);

            return sbRetVal.ToString();
        }
    }
}

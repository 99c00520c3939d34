/*
 * Builds a fixed list of WPF colours on construction by parsing hard-coded hex strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Quoter.Tags;

public class TagPalette : List<Color>
{
    public TagPalette()
    {
        // Each entry is "#RRGGBB", so every colour is parsed as fully opaque.
        string[] hex = new string[]
        {
            "#B3568A",  "#E85A5F",  "#E06422",  "#DB7B2C",  "#C9812E",  "#EBBC3B",  "#FFA017",  "#DBDB00",  "#DBDB00",
            "#A5E320",  "#69CF25",  "#4E991C",  "#1EFF2D",  "#14A61E",  "#01FF57",  "#009933",  "#0AFFC6",  "#08C498",
            "#07A681",  "#00EAFF",  "#00EAFF",  "#008C99",  "#01B3FF",  "#008BC7",  "#006B99",  "#0084FF",  "#0074E0",
            "#0060BA",  "#00529E",  "#0033FF",  "#0028C9",  "#001F99",  "#4A00FF",  "#3800C7",  "#2B0099",  "#9101FF",
            "#7500CF",  "#5C00A3",  "#CE00FF",  "#A700D1",  "#7A0099",  "#F000E8",  "#C200BB",  "#990094",  "#FF019B",
            "#CC007A",  "#99005C",  "#FF0142",  "#D10034",  "#A60029",  "#FF0701",  "#D10300",  "#A80300",  "#FF3600",
            "#DB3000",  "#C22A00",  "#FF5B00",  "#D64B00",  "#AD3D00",  "#FF8B01",  "#D47400",  "#A85D00",  "#121312",
            "#232725",  "#353A37",  "#464D49"
        };

        // ConvertFromString returns object, so each result is cast; "#121312", for instance,
        // becomes R 0x12, G 0x13, B 0x12 with alpha 0xFF.
        this.AddRange(hex.Select(c => (Color)ColorConverter.ConvertFromString(c)));
    }
}

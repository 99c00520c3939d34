/*
 * Keeps MomentSharp's EnUs language but replaces its long date and time formats with .NET format
 * strings that use year-first short dates.
 */
using MomentSharp.Globalization.Languages;

namespace Quoter.UtilityClasses;

// https://momentjs.com/
public class MomentLocalization : EnUs
{
    public MomentLocalization()
    {
        LongDateFormat = new MomentSharp.Globalization.LongDateFormat
        {
            Lt = "h:mm tt",
            Lts = "h:mm:s tt",
            L = "yyyy/M/d",
            LL = "MMMM d, yyyy"
        };

        // These are built after the initializer so they reuse Lt, giving "MMMM d, yyyy h:mm tt"
        // here.
        LongDateFormat.LLL = $"MMMM d, yyyy {LongDateFormat.Lt}";
        LongDateFormat.LLLL = $"dddd, MMMM d, yyyy {LongDateFormat.Lt}";
    }
}

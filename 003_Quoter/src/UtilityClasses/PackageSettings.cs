/*
 * Extension methods read and write a package's System-type resource text by name, so package
 * switches are stored as strings. A read returns the given default when no text exists and
 * otherwise hands the text and the default to SafeCultureConvertTo. The nullable number getters
 * follow the same path with double? and decimal?.
 */
using System.Globalization;
using Quoter.Extensions;

namespace Quoter.UtilityClasses;

// Provides an easy wrapper to extract strings from the package resource system
// Provides easy configuring for all package level switches used by the SytaBex Desktop Client
internal static class PackageSettings
{
    internal static T GetSetting<T>(this qtPackage package, string name, T defaultValue = default)
    {
        string? text = package.GetResourceText(name, qtPackageResource.PackageResouceType.System);
        if (text is null)
        {
            return defaultValue;
        }
        return text.SafeCultureConvertTo<T>(defaultValue);
    }

    internal static double? GetNumericValue(this qtPackage pacakge, string name, double? defaultValue = default)
    {
        var value = pacakge.GetResourceText(name, qtPackageResource.PackageResouceType.System);
        if (value is null) { return defaultValue; }
        return value.SafeCultureConvertTo<double?>(defaultValue);
    }

    internal static decimal? GetDecimalValue(this qtPackage pacakge, string name, decimal? defaultValue = default)
    {
        var value = pacakge.GetResourceText(name, qtPackageResource.PackageResouceType.System);
        if (value is null) { return defaultValue; }
        return value.SafeCultureConvertTo<decimal?>(defaultValue);
    }

    /// <summary>
    /// String interpolation formats with the current culture. For example, 1234.5 becomes "1234,5"
    /// under a culture with a comma decimal separator.
    /// </summary>
    internal static void SetSetting<T>(this qtPackage package, string name, T value)
    {
        package.SetResourceText(name, qtPackageResource.PackageResouceType.System, $"{value}");
    }

    /// <summary>
    /// The invariant culture stores 1234.5 as "1234.5" on every machine. Null is stored as an empty
    /// string, which is not null, so a later read passes it to the converter instead of returning
    /// the default early.
    /// </summary>
    internal static void SetDecimalSetting(this qtPackage package, string name, decimal? value)
    {
        package.SetResourceText(name, qtPackageResource.PackageResouceType.System, value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "");
    }
}

using System.Windows;

namespace QuoteTemplateGenerator.PDFForms;

/// <summary>
/// Provides conversion utilities between PDF coordinate system (points) and WPF coordinate system (pixels).
/// PDF uses points where 72 points = 1 inch, while WPF uses device-independent pixels (96 DPI by default).
/// </summary>
public static class PDFCoordinateConverter
{
    /// <summary>
    /// PDF standard uses 72 points per inch.
    /// </summary>
    public const double PDF_POINTS_PER_INCH = 72.0;

    /// <summary>
    /// Standard screen DPI (96) used by WPF as base.
    /// </summary>
    public const double STANDARD_SCREEN_DPI = 96.0;

    /// <summary>
    /// Converts a value from PDF points to pixels using the specified DPI.
    /// </summary>
    /// <param name="points">The value in PDF points</param>
    /// <param name="dpi">The target DPI (default 96 for standard WPF)</param>
    /// <returns>The equivalent value in pixels</returns>
    public static double PointsToPixels(double points, double dpi = STANDARD_SCREEN_DPI)
    {
        // 96 / 72 scales by 1.333 at the default DPI: 72 points becomes 96 pixels, 1 point about
        // 1.33.
        return points * (dpi / PDF_POINTS_PER_INCH);
    }

    /// <summary>
    /// Converts a value from pixels to PDF points using the specified DPI.
    /// </summary>
    /// <param name="pixels">The value in pixels</param>
    /// <param name="dpi">The source DPI (default 96 for standard WPF)</param>
    /// <returns>The equivalent value in PDF points</returns>
    public static double PixelsToPoints(double pixels, double dpi = STANDARD_SCREEN_DPI)
    {
        // The inverse scale 72 / 96 = 0.75: 96 pixels becomes 72 points. A dpi of 0 gives
        // infinity, or NaN for 0 pixels.
        return pixels * (PDF_POINTS_PER_INCH / dpi);
    }

    /// <summary>
    /// Converts a size from PDF points to pixels.
    /// </summary>
    /// <param name="size">The size in PDF points</param>
    /// <param name="dpi">The target DPI</param>
    /// <returns>The equivalent size in pixels</returns>
    public static Size PointsToPixels(Size size, double dpi = STANDARD_SCREEN_DPI)
    {
        // WPF Size throws on negative width or height, so negative point values fail here.
        return new Size(
            PointsToPixels(size.Width, dpi),
            PointsToPixels(size.Height, dpi)
        );
    }

    /// <summary>
    /// Converts a rectangle from PDF points to pixels.
    /// </summary>
    /// <param name="rect">The rectangle in PDF points</param>
    /// <param name="dpi">The target DPI</param>
    /// <returns>The equivalent rectangle in pixels</returns>
    public static Rect PointsToPixels(Rect rect, double dpi = STANDARD_SCREEN_DPI)
    {
        // Each value is only scaled; the origin and Y direction are not changed. A negative width
        // or height makes the Rect constructor throw.
        return new Rect(
            PointsToPixels(rect.X, dpi),
            PointsToPixels(rect.Y, dpi),
            PointsToPixels(rect.Width, dpi),
            PointsToPixels(rect.Height, dpi)
        );
    }
}

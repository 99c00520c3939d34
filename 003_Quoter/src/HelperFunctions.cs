/*
 * Gathers static helpers for a WPF client: walking logical and visual trees, turning image bytes,
 * files and URIs into frozen BitmapImages, resizing and clamping images, locating branding files,
 * resolving and saving the server address, and small formatting and icon utilities. Image data
 * flows from ImageFromBytes into ClampBitmapImage, which extracts bytes with BytesFromImage,
 * shrinks them with ResizeImage and decodes the result again with ImageFromBytes. The server
 * address lives in serverurl.txt under the per-user application data folder; GetServerURL reads
 * it, SetServerURL rewrites it, and GetAPIBasePath builds the API root from it. Several network
 * calls here block the calling thread until they finish.
 */
using Microsoft.IO;
using Telerik;
using Telerik.Windows.Controls;
using System.Buffers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SytaBex.ClientAPI;
using Quoter.Properties;
using Quoter.UtilityClasses;
using Image = System.Drawing.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Size = System.Windows.Size;

namespace Quoter;

internal static class HelperFunctions
{
    private static readonly ArrayPool<byte> _imagePool = ArrayPool<byte>.Shared;
    /// <summary>
    /// Supplies pooled memory streams for ResizeImage's input and output, tagged with the names
    /// passed to GetStream.
    /// </summary>
    private static readonly RecyclableMemoryStreamManager _streamManager = new RecyclableMemoryStreamManager();

    /// <summary>
    /// Returns source's DataContext as T when source is a U element; if source is not a U, or its
    /// DataContext is not a T, the result is null.
    /// </summary>
    internal static T ObjectFromSource<T, U>(this object source)
        where T : class where U : FrameworkElement
    {
        var ele = source as U;
        if (ele != null)
        {
            var ds = ele.DataContext as T;
            if (ds != null)
                return ds;
        }

        return default;
    }

    /// <summary>
    /// Climbs one parent at a time through GetParentObject and recurses until a parent of type T is
    /// found, returning null once the top of the tree is reached. The starting element itself is
    /// never tested.
    /// </summary>
    public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
    {
        //get parent item
        var parentObject = GetParentObject(child);

        //we've reached the end of the tree
        if (parentObject == null) return null;

        //check if the parent matches the type we're looking for
        if (parentObject is not T parent)
            //use recursion to proceed with next level
            return TryFindParent<T>(parentObject);
        return parent;
    }

    /// <summary>
    /// Prefers the logical parent and falls back to the visual parent, so elements that have no
    /// logical parent, such as parts inside templates, can still be climbed.
    /// </summary>
    public static DependencyObject GetParentObject(this DependencyObject child)
    {
        if (child == null) return null;

        // handle content elements separately
        if (child is ContentElement contentElement)
        {
                // ContentElements are not Visuals, so VisualTreeHelper cannot be used for them;
                // the content host is asked first, then the logical parent of a
                // FrameworkContentElement, and null results when neither exists.
                var parent = ContentOperations.GetParent(contentElement);
                return parent ?? (contentElement as FrameworkContentElement)?.Parent;
        }

        switch (child)
        {
            case FrameworkElement frameworkElement:
            {
                    var parent = frameworkElement.Parent;
                    if (parent != null)
                        return parent;
                    // fallback for visuals
                    return VisualTreeHelper.GetParent(child);
                }
            default:
                // fallback for other visuals (Visuals, Visuals3D, etc.)
                return VisualTreeHelper.GetParent(child);
        }
    }


    /// <summary>
    /// Searches depth-first: each child is tested, then its whole subtree, before the next sibling,
    /// so the first T in that order wins. Only visual children are searched, and null is returned
    /// when there is no match.
    /// </summary>
    internal static T GetVisualChild<T>(DependencyObject parent) where T : Visual
    {
        var child = default(T);
        var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < numVisuals; i++)
        {
            var v = (Visual)VisualTreeHelper.GetChild(parent, i);
            child = v as T;
            if (child == null) child = GetVisualChild<T>(v);
            if (child != null) break;
        }

        return child;
    }

    /// <summary>
    /// A null array becomes an empty span, so this returns null for null input as well as for empty
    /// input.
    /// </summary>
    public static BitmapImage? ImageFromBytes(byte[] baImage, int thumbSize) =>
        ImageFromBytes(baImage.AsSpan(), thumbSize);

    /// <summary>
    /// Decodes bytes into a frozen BitmapImage. A thumbSize of 0 decodes at full size; otherwise
    /// only the width is fixed and WPF scales the height to keep the aspect ratio. Returns null for
    /// empty data or when both decode attempts fail.
    /// </summary>
    public static BitmapImage ImageFromBytes(ReadOnlySpan<byte> imageData, int thumbSize)
    {
        if (imageData.IsEmpty)
            return null;

        // A span cannot be held by the stream, so the bytes are copied into an array the
        // MemoryStream owns.
        var stream = new MemoryStream(imageData.ToArray());
        BitmapImage img = new BitmapImage();
        
        try
        {
            img.BeginInit();
            if (thumbSize != 0)
                img.DecodePixelWidth = thumbSize;
            
            // OnLoad reads all pixel data during EndInit, so the image does not depend on the
            // stream afterwards.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.StreamSource = stream;
            img.EndInit();
        }
        catch (Exception)
        {
            try
            {
                // Fallback: try with different settings
                img = null;
                img = new BitmapImage();
                img.BeginInit();
                
                if (thumbSize != 0)
                    img.DecodePixelWidth = thumbSize;
                
                // More conservative settings
                img.CacheOption = BitmapCacheOption.OnLoad;
                // The second attempt ignores embedded color profiles, so images whose profiles WPF
                // cannot apply can still decode.
                img.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // The first attempt may have read from the stream, so it is rewound before reuse.
                stream.Position = 0;
                img.StreamSource = stream;
                img.EndInit();
            }
            catch
            {
                stream?.Dispose();
                return null;
            }
        }
        
        // Freezing makes the image usable from threads other than the one that created it.
        if (img != null && img.CanFreeze)
            img.Freeze();
            
        return img;
    }


    /// <summary>
    /// Decodes at full resolution, then ClampBitmapImage limits the result to 300 by 300 pixels;
    /// null or empty input yields null.
    /// </summary>
    public static BitmapImage? ImageFromBytes(byte[] baImage)
    {
        var bmi = ImageFromBytes(baImage, 0);
        bmi = ClampBitmapImage(bmi, 300, 300);
        return bmi;
    }

    /// <summary>
    /// Recovers the encoded bytes behind a BitmapImage: from the file at UriSource when it exists
    /// locally, from an HTTP download otherwise, or by reading StreamSource from the start. Images
    /// with neither source, and any exception along the way, give null.
    /// </summary>
    public static byte[]? BytesFromImage(this BitmapImage? bmi)
    {
        if (bmi == null)
            return null;

        byte[]? bytes = null;
        try
        {
            if (bmi.UriSource != null)
            {
                if (File.Exists(bmi.UriSource.LocalPath))
                {
                    bytes = File.ReadAllBytes(bmi.UriSource.LocalPath);
                }
                else
                {
                    using (var httpClient = new HttpClient())
                    {
                        // The download blocks the calling thread until all bytes arrive.
                        bytes = httpClient.GetByteArrayAsync(bmi.UriSource).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
            }
            else if (bmi.StreamSource != null)
            {
                // Decoding may have left the stream at its end, so it is rewound before the full
                // length is read.
                bmi.StreamSource.Seek(0, SeekOrigin.Begin);
                bytes = new byte[bmi.StreamSource.Length];
                bmi.StreamSource.Read(bytes, 0, (int)bmi.StreamSource.Length);
            }
        }
        catch{}
        return bytes;
    }

    /// <summary>
    /// Loads a frozen image from a URI string. A width or height of 0 leaves that dimension
    /// unconstrained, so passing only one keeps the aspect ratio. Any failure, including a
    /// malformed URI, returns null.
    /// </summary>
    public static BitmapImage? Thumbnail(string imageUri, int width = 0, int height = 0)
    {
        try
        {
            var bi = new BitmapImage();
            bi.BeginInit();

            bi.DecodePixelWidth = width;
            bi.DecodePixelHeight = height;

            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = new Uri(imageUri);

            bi.EndInit();

            bi.Freeze();
            return bi;
        }
        catch
        {
            return null;
        }
    }

    public static byte[] ResizeImage(byte[] imageBytes, int newWidth, int newHeight, int quality)
    {
        return ResizeImage(imageBytes.AsSpan(), newWidth, newHeight, quality);
    }

    /// <summary>
    /// Redraws the image at exactly newWidth by newHeight, so callers must supply dimensions with
    /// the wanted aspect ratio, and re-encodes it with the given quality. Empty input returns an
    /// empty array. Pixel formats listed in IsUnsupportedPixelFormat come back as an unchanged
    /// copy, which ClampBitmapImage detects by comparing bytes.
    /// </summary>
    public static byte[] ResizeImage(ReadOnlySpan<byte> imageBytes, int newWidth, int newHeight, int quality)
    {
        if (imageBytes.IsEmpty)
            return Array.Empty<byte>();

        using var inputStream = _streamManager.GetStream("ResizeImage_Input", imageBytes);
        
        using (var image = new Bitmap(inputStream))
        {
            // Check for unsupported pixel formats that cause GDI+ issues
            if (IsUnsupportedPixelFormat(image.PixelFormat))
            {
                return imageBytes.ToArray(); // Return original without GDI+ processing
            }

            // Use original pixel format to preserve transparency
            using (var resizedBitmap = new Bitmap(newWidth, newHeight, image.PixelFormat))
            {
                using (var graphics = Graphics.FromImage(resizedBitmap))
                {
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;

                    using (var wrapMode = new ImageAttributes())
                    {
                        // TileFlipXY mirrors the source beyond its edges, which keeps bicubic
                        // sampling from pulling a dark or transparent fringe into the border
                        // pixels.
                        wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                        var destRect = new Rectangle(0, 0, newWidth, newHeight);
                        graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                    }
                }

                using var outputStream = _streamManager.GetStream("ResizeImage_Output");
                // The codec is chosen by matching the source image's RawFormat GUID, so the output
                // is meant to keep the input's file format.
                var imageCodecInfo = ImageCodecInfo.GetImageDecoders().SingleOrDefault(c => c.FormatID == image.RawFormat.Guid);
                // Encoder.Quality takes values from 0 to 100; ClampBitmapImage passes 85.
                var encoderParameters = new EncoderParameters(1) { Param = { [0] = new EncoderParameter(Encoder.Quality, (long)quality) } };

                resizedBitmap.Save(outputStream, imageCodecInfo, encoderParameters);

                // Stream-aware output: return stream bytes directly
                var readOnlySequence = outputStream.GetReadOnlySequence();
                return readOnlySequence.ToArray();
            }
        }
    }
    
    /// <summary>
    /// Any format listed here makes ResizeImage skip GDI+ drawing entirely.
    /// </summary>
    private static bool IsUnsupportedPixelFormat(PixelFormat format)
    {
        // These pixel formats cause GDI+ GraphicsContext exceptions
        return format == PixelFormat.Undefined ||
               format == PixelFormat.Format16bppRgb555 ||
               format == PixelFormat.Format1bppIndexed ||
               format == PixelFormat.Format4bppIndexed ||
               format == PixelFormat.Format8bppIndexed ||
               format == PixelFormat.Format16bppArgb1555 ||
               format == PixelFormat.Format16bppGrayScale;
    }

    /// <summary>
    /// Scales an image down so that the side chosen by its aspect ratio fits that side's limit,
    /// keeping the ratio and never enlarging. Example: 600 by 400 under limits of 300 by 300 gives
    /// a ratio of 0.667, so the width becomes 300 and the height 200. A result within one pixel of
    /// the original is rebuilt from its bytes unchanged. OutOfMemoryException returns the original
    /// image, and any other failure returns null.
    /// </summary>
    public static BitmapImage ClampBitmapImage(this BitmapImage? image, int width, int height)
    {
        if (image == null)
            return null;
        
        try
        {
            Size imageSizeOriginal = new Size(image.PixelWidth, image.PixelHeight);
            double ratio = imageSizeOriginal.Height / imageSizeOriginal.Width;
            Size imageSizeResized = new Size(image.PixelWidth, image.PixelHeight);

            // Portrait images are limited by height, and landscape or square ones by width; a 400
            // by 800 image under 300 by 300 gives a ratio of 2, so the height becomes 300 and the
            // width 150.
            if (ratio > 1)
            {
                imageSizeResized.Height = Math.Min(height, imageSizeOriginal.Height);
                imageSizeResized.Width = imageSizeResized.Height / ratio;
            }
            else
            {
                imageSizeResized.Width = Math.Min(width, imageSizeOriginal.Width);
                imageSizeResized.Height = imageSizeResized.Width * ratio;
            }

            //no need to resize!
            if (Math.Abs(imageSizeResized.Width - imageSizeOriginal.Width) < 1 &&
                Math.Abs(imageSizeResized.Height - imageSizeOriginal.Height) < 1)
            {
                // Even an image that needs no resizing is rebuilt from its bytes, so the caller
                // gets a separate frozen copy decoded with OnLoad.
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource =
                    new MemoryStream(BytesFromImage(image)); //hopefully this doesn't throw an out of memory
                bitmapImage.EndInit();
                if (bitmapImage.CanFreeze)
                    bitmapImage.Freeze();
                return bitmapImage;
            }

            //not too much memory -- allocate
            var bytes = BytesFromImage(image);
            // Sizes are truncated to whole pixels, and 85 is the quality handed to the encoder.
            var cleanBytes = ResizeImage(bytes, (int)imageSizeResized.Width, (int)imageSizeResized.Height, 85);

            // Equal bytes mean ResizeImage returned its input untouched, which happens for empty
            // input and for the pixel formats it skips.
            if (cleanBytes.AsSpan().SequenceEqual(bytes.AsSpan()))
            {
                //must not be a valid image -- try using the WPF decoder
                using (var stream = new MemoryStream(bytes))
                {
                    // This GDI+ Image is used only to read the source file format, which decides
                    // the encoder below.
                    Image im = Image.FromStream(stream);

                    var convertedImage = new BitmapImage();
                    convertedImage.BeginInit();
                    // WPF decodes straight to the target size, bypassing the GDI+ drawing that
                    // ResizeImage skipped for this pixel format.
                    convertedImage.DecodePixelWidth = (int)imageSizeResized.Width;
                    convertedImage.DecodePixelHeight = (int)imageSizeResized.Height;
                    convertedImage.CacheOption = BitmapCacheOption.OnLoad;
                    convertedImage.StreamSource = new MemoryStream(bytes);
                    convertedImage.EndInit();
                    
                    // Re-encode the decoded image
                    using (var tempStream = new MemoryStream())
                    {
                        // PNG sources stay PNG, so an alpha channel is kept; everything else is
                        // re-encoded as JPEG at quality 90.
                        if (ImageFormat.Png.Equals(im.RawFormat))
                        {
                            // Already PNG - re-encode as PNG
                            var pngEncoder = new PngBitmapEncoder { Interlace = PngInterlaceOption.Default };
                            pngEncoder.Frames.Add(BitmapFrame.Create(convertedImage));
                            pngEncoder.Save(tempStream);
                        }
                        else
                        {
                            // Re-encode as JPEG
                            var encoder = new JpegBitmapEncoder { QualityLevel = 90 };
                            encoder.Frames.Add(BitmapFrame.Create(convertedImage));
                            encoder.Save(tempStream);
                        }
                        
                        tempStream.Position = 0;
                        cleanBytes = tempStream.ToArray();
                    }
                }
            }

            // The new bytes are decoded at full size into a frozen BitmapImage; if they cannot be
            // decoded, the result is null.
            var returnImage = ImageFromBytes(cleanBytes,0);
            return returnImage;
        }
        catch (OutOfMemoryException)
        {
            //out of memory exception -- return the original
            return image;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The switch is on a fixed name, so only the SytaBex branch can currently run.
    /// </summary>
    public static string GetBrandingRelativePath()
    {
        var appname = "SytaBex";
        switch (appname)
        {
            case "Quote on Air":
                return "Branding\\Pastel";
            case "SytaBex":
                return "Branding\\SytaBex";
            case "Quote Air":
                return "Branding\\QuoteAir";
            default:
                return "";
        }
    }

    /// <summary>
    /// Builds an absolute file URI by combining the relative path with the folder that holds the
    /// executing assembly. A rooted sRelativePath replaces that folder, as Path.Combine does.
    /// </summary>
    public static Uri GetRelativeUriForLocalFile(string sRelativePath)
    {
        var sFullPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), sRelativePath);
        var uri = new Uri(sFullPath, UriKind.RelativeOrAbsolute);
        return uri;
    }

    /// <summary>
    /// Looks the file up under the branding folder next to the executing assembly; returns null
    /// when the file does not exist.
    /// </summary>
    public static BitmapImage? TryGetBrandingImage(string sRelativePath)
    {
        var imageuri = GetRelativeUriForLocalFile(Path.Combine(GetBrandingRelativePath(), sRelativePath));
        return TryGetBrandingImage(imageuri);
    }

    /// <summary>
    /// The file check uses LocalPath, the unescaped file system path, so paths containing spaces
    /// are found.
    /// </summary>
    public static BitmapImage? TryGetBrandingImage(Uri imageuri)
    {
        if (File.Exists(imageuri.LocalPath))
        {
            var bmi = new BitmapImage(imageuri);
            if (bmi.CanFreeze)
                bmi.Freeze(); // must Freeze image across threads
            return bmi;
        }

        return null;
    }

    /// <summary>
    /// Returns true when the folder already exists or was created. Any failure, such as an invalid
    /// path or denied access, returns false instead of throwing.
    /// </summary>
    public static bool EnsureDirectory(string sFullFolder)
    {
        try
        {
            if (!Directory.Exists(sFullFolder))
                Directory.CreateDirectory(sFullFolder);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the app's folder under the per-user application data folder, creating it if needed.
    /// A failure to create it is not reported, so the path is returned either way.
    /// </summary>
    internal static string CreateUserData()
    {
        var sRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        sRoot = Path.Combine(sRoot, "Quoter");
        EnsureDirectory(sRoot);
        return sRoot;
    }

    /// <summary>
    /// Resolves the server address from the saved serverurl.txt, which a non-blank ServerUrl on
    /// Global.CustomProtocolAction overrides. A missing file is created empty. A non-HTTPS address
    /// is probed through PreferHTTPS.TryUseHTTPS; when that returns a different address, the new
    /// one is saved through SetServerURL and returned instead. The result is null only when the
    /// file was absent and no override is set.
    /// </summary>
    internal static string? GetServerURL()
    {
        var serverpath = Path.Combine(CreateUserData(), "serverurl.txt");
        string? commsServer = null;

        if (File.Exists(serverpath))
          commsServer = File.ReadAllText(serverpath);
        else
        {

            using (File.Create(serverpath))
            {
            }
            
        }

        if( Global.CustomProtocolAction != null)
        {
            if (!String.IsNullOrWhiteSpace(Global.CustomProtocolAction.ServerUrl))
            {
                commsServer = Global.CustomProtocolAction.ServerUrl;
            }
        }

        // Check if the server supports HTTPS and update the URL if needed
        if (commsServer != null && !commsServer.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            // Blocks the caller until the probe completes; running it through Task.Run means the
            // awaits inside it do not need the calling thread's synchronization context.
            string? httpsUrl = Task.Run(async () => await PreferHTTPS.TryUseHTTPS(commsServer)).Result;

            if (httpsUrl != null && httpsUrl != commsServer)
            {
                // SetServerURL validates the address and, when validation succeeds, rewrites
                // serverurl.txt with it.
                SetServerURL(ref httpsUrl);

                commsServer = httpsUrl;
            }
        }
        return commsServer;
    }
    internal static string GetAPIBasePath()
    {
        string comms = QuoterSettings.Settings.UseAlternativeServer ? QuoterSettings.Settings.AlternativeServer : GetServerURL();
        comms += "/quoterweb";
        comms += "/api";
        return comms;
    }

    /// <summary>
    /// Absolute http or https URLs are returned as given. Anything else is treated as a short code
    /// and looked up through ServerShortCodeMapping, blocking until the lookup finishes. Returns
    /// the mapped URL, or null when no mapping matches.
    /// </summary>
    internal static string ValidCQServerAddress(string urlOrCode)
    {
        bool searchResult = Uri.TryCreate(urlOrCode, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

        if (searchResult == true)
        {
            return urlOrCode;
        }
        else
        {
            //Need to check and see if this matches a short code mapping
            var serverUrl = urlOrCode;
            Quoter.UtilityClasses.ServerShortCodeMapping shortcodeMapper = new Quoter.UtilityClasses.ServerShortCodeMapping();
            serverUrl = Task.Run(async () => await shortcodeMapper.GetMatchingServerURL(serverUrl)).Result;
            if (serverUrl != null)
            {
                urlOrCode = serverUrl;
                return serverUrl;
            }
            else
            {
                return null;
            }
        }

    }

    /// <summary>
    /// On success the ref argument is replaced by the resolved address, which is also written to
    /// serverurl.txt. On failure neither the argument nor the file changes, and false is returned.
    /// </summary>
    internal static bool SetServerURL(ref string url)
    {
        var candidateUrl = ValidCQServerAddress(url);
        if (candidateUrl == null)
        {
            //this didn't match the valid url structure, so no good
            return false;
        }
        else
        {
            url = candidateUrl;
            var serverpath = Path.Combine(CreateUserData(), "serverurl.txt");
            File.WriteAllText(serverpath, url);
            return true;
        }
    }

    /// <summary>
    /// Deletes the file if it exists, ignoring null paths and any error raised by the delete.
    /// </summary>
    public static void TryDeleteTempFile(string sFile)
    {
        if (sFile != null)
        {
            if (File.Exists(sFile))
            {
                try
                {
                    File.Delete(sFile);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public static string MakeTinyUrl(string url)
    {
        try
        {
            if (url.Length <= 30)
                return url;
            if (!url.ToLower().StartsWith("http") && !url.ToLower().StartsWith("ftp")) url = @"http://" + url;

            var Request = WebRequest.Create("http://tinyurl.com/api-create.php?url=" + Uri.EscapeDataString(url));

            var Response = Request.GetResponse();

            string tinyUrl;
            using (var Reader = new StreamReader(Response.GetResponseStream()))
            {
                tinyUrl = Reader.ReadToEnd(); //the response is the tiny url
            }

            return tinyUrl;
        }
        catch (Exception)
        {
            return url;
        }
    }

    /// <summary>
    /// Reads the default value of the machine-wide mail clients registry key, whose data names the
    /// default mail program. "Default Email Client" is returned when the key exists but has no
    /// default value. Any failure, including a missing key, is rethrown wrapped with a descriptive
    /// message.
    /// </summary>
    public static string getDefaultMailClient()
    {
        try
        {
            const string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail";
            var result = Microsoft.Win32.Registry.GetValue(keyName, "", "Default Email Client");

            return result.ToString();
        }
        catch (Exception e)
        {
            throw new Exception("Unable to determine default mail client", e);
        }
    }

    /// <summary>
    /// Only dynamic objects that implement IDictionary&lt;string, object&gt;, such as
    /// ExpandoObject, can report fields; any other object gives false, even if it has a member of
    /// that name.
    /// </summary>
    public static bool DynamicHasField(dynamic d, string field)
    {
        var dictionary = d as IDictionary<string, object>;
        if (dictionary != null)
            return dictionary.ContainsKey(field);
        return false;
    }

    /// <summary>
    /// Extracts the icon Windows associates with the file and converts it to a frozen WPF image of
    /// the requested size. A null or empty path, or any failure, returns null.
    /// </summary>
    public static ImageSource? IconFromFileOld(string filePath, int width = 64, int height = 64)
    {
        if (string.IsNullOrEmpty(filePath)) return null;
        try
        {
            Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
            ImageSource iSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(width, height));

            if (iSource.CanFreeze)
                iSource.Freeze();

            return iSource;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Performs the same conversion, starting from a file extension, through
    /// IconTools.GetIconForExtension at the large shell size.
    /// </summary>
    public static ImageSource IconFromExtensionOld(string fileExt, int width = 64, int height = 64)
    {
        if (string.IsNullOrEmpty(fileExt)) return null;
        try
        {
            Icon icon = Quoter.UtilityClasses.IconTools.GetIconForExtension(fileExt, ShellIconSize.LargeIcon);
            ImageSource iSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(width, height));

            if (iSource.CanFreeze)
                iSource.Freeze();

            return iSource;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Like IconFromFileOld, but the result is converted to Bgra32, which gives a fixed 32-bit
    /// pixel format with alpha.
    /// </summary>
    public static ImageSource? IconFromFile(string filePath, int width = 64, int height = 64)
    {
        if (string.IsNullOrEmpty(filePath)) return null;
        try
        {
            Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
            BitmapSource iSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(width, height));
            FormatConvertedBitmap conv = new FormatConvertedBitmap(iSource,
                PixelFormats.Bgra32, null, 0);
            if (conv.CanFreeze)
                conv.Freeze();

            return conv;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Bgra32 variant for extensions; a null icon from IconTools returns null before any
    /// conversion.
    /// </summary>
    public static ImageSource IconFromExtension(string fileExt, int width = 64, int height = 64)
    {
        if (string.IsNullOrEmpty(fileExt)) return null;
        try
        {
            Icon icon = Quoter.UtilityClasses.IconTools.GetIconForExtension(fileExt, ShellIconSize.LargeIcon);

            if (icon == null)
                return null;

            BitmapSource iSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(width, height));
            FormatConvertedBitmap conv = new FormatConvertedBitmap(iSource,
                PixelFormats.Bgra32, null, 0);
            if (conv.CanFreeze)
                conv.Freeze();

            return conv;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Method to output a file size structure in a nicely formatted string
    /// </summary>
    /// <param name="value">File size in bytes</param>
    /// <returns>Formatted string</returns>
    public static string ToFileSize(this double value)
    {
        string[] suffixes = {"bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB"};
        for (int i = 0; i < suffixes.Length; i++)
        {
            // Picks the first unit whose upper bound is at least the value. Example: 1536 fails
            // the 1024 test for bytes but passes for KB, so 1536 / 1024 = 1.5 is shown as 1.50 KB.
            // Exactly 1024 stays in bytes as 1,024 bytes.
            if (value <= (Math.Pow(1024, i + 1)))
            {
                return ThreeNonZeroDigits(value / Math.Pow(1024, i)) +
                       " " + suffixes[i];
            }
        }

        // Only values above 1024 to the ninth power reach this line, and they are all shown in YB.
        return ThreeNonZeroDigits(value /
                                  Math.Pow(1024, suffixes.Length - 1)) +
               " " + suffixes[suffixes.Length - 1];
    }

    /// <summary>
    /// Keeps about three significant digits: 123.4 becomes 123, 12.34 becomes 12.3 and 1.234
    /// becomes 1.23. Group and decimal separators follow the current culture.
    /// </summary>
    private static string ThreeNonZeroDigits(double value)
    {
        if (value >= 100)
        {
            //No digits after the decimal.
            return value.ToString("0,0");
        }

        if (value >= 10)
        {
            //One digit after the decimal.
            return value.ToString("0.0");
        } 

        //Two digits after the decimal.
        return value.ToString("0.00");
    }

    /// <summary>
    /// The parent lookup runs after Show, and the taskbar flag and title are set on the WPF Window
    /// that hosts the RadWindow, found with TryFindParent.
    /// </summary>
    public static void ShowInTaskbar(RadWindow control, string title)
    {
        control.Show();
        var window = TryFindParent<Window>(control);
        window.ShowInTaskbar = true;
        window.Title = title;
    }
    
    public static Stopwatch? StartDebugStopwatch(string? startingMessage = null)
    {
                  
        return null;
    }

    /// <summary>
    /// Stops the stopwatch when one is passed; because StartDebugStopwatch returns null, calls
    /// paired with it do nothing here.
    /// </summary>
    public static void StopDebugStopwatch(Stopwatch? sw,  string message)
    {
        if (sw != null)
        {
            sw.Stop();
        }
    }
}

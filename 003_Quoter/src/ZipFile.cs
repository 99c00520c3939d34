/*
 * Compresses a file into a gzip-format copy with a .zip suffix, and reverses this by dropping the
 * last extension. Each method returns the path it wrote.
 */
using System.IO;
using System.IO.Compression;

public static class ZipFile
{
    public static string Compress(FileInfo fi)
    {
        using (FileStream originalFileStream = fi.OpenRead())
        {
            // != binds tighter than &, so this reads: not hidden and extension not exactly ".zip".
            // Otherwise Compress returns null.
            if ((System.IO.File.GetAttributes(fi.FullName) & FileAttributes.Hidden) !=
                        FileAttributes.Hidden & fi.Extension != ".zip")
            {
                using (FileStream compressedFileStream = System.IO.File.Create(fi.FullName + ".zip"))
                {
                    using (GZipStream compressor = new GZipStream(compressedFileStream, CompressionLevel.Fastest))
                    {
                        originalFileStream.CopyTo(compressor);
                        // The using blocks dispose the compressor after the path is computed,
                        // flushing the output before the caller gets it.
                        return fi.FullName + ".zip";
                    }
                }
            }
        }

        return null;
    }

    public static string Decompress(FileInfo fi)
    {
        using (FileStream originalFileStream = fi.OpenRead())
        {
            string currentFileName = fi.FullName;
            // For data.txt.zip, the four-character extension .zip is removed, giving data.txt;
            // File.Create overwrites any existing file with that name.
            string newFileName = currentFileName.Remove(currentFileName.Length - fi.Extension.Length);

            using (FileStream decompressedFileStream = System.IO.File.Create(newFileName))
            {
                using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                {
                    decompressionStream.CopyTo(decompressedFileStream);
                    return newFileName;
                }
            }
        }
    }
}

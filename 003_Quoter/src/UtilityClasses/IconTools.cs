using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Shell icon sizes, as the SHGFI size flags.
    /// </summary>
    public enum ShellIconSize : uint
    {
        LargeIcon = 0x000000000,
        SmallIcon = 0x000000001
    }

    /// <summary>
    /// The icon Windows shows for a file type, from the shell (SHGetFileInfo).
    /// </summary>
    public static class IconTools
    {
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The file type's icon ("pdf" or ".pdf"); the file need not exist. Null when the shell
        /// has none.
        /// </summary>
        public static Icon GetIconForExtension(string extension, ShellIconSize size)
        {
            if (string.IsNullOrEmpty(extension))
                return null;
            if (!extension.StartsWith("."))
                extension = "." + extension;

            var info = new SHFILEINFO();
            SHGetFileInfo(extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info),
                SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (uint)size);
            if (info.hIcon == IntPtr.Zero)
                return null;

            // The copy owns its own handle, so the shell's handle can be released at once.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}

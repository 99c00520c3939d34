using System.Runtime.InteropServices;

namespace Quoter.UtilityClasses
{
    /// <summary>
    /// Win32 LASTINPUTINFO for GetLastInputInfo: cbSize must be set to the struct's size, and
    /// dwTime receives the tick count of the last keyboard or mouse input.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
}

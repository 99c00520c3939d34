/*
 * Works out how long the session has gone without user input. It compares the tick count of the
 * last input event, read through the Win32 GetLastInputInfo call, with Environment.TickCount, and
 * packages the results in IdleTimeInfo, whose setters only this assembly can use.
 */
using System.Runtime.InteropServices;

namespace Quoter.UtilityClasses
{
    public static class IdleTimeDetector
    {
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public static IdleTimeInfo GetIdleTimeInfo()
        {
            var systemUptime = Environment.TickCount;
            var lastInputTicks = 0;
            var idleTicks = 0;
            // The Win32 API requires cbSize to hold the structure's size before the call.
            var lastInputInfo = new LASTINPUTINFO() { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)), dwTime = 0 };
            if (GetLastInputInfo(ref lastInputInfo))
            {
                lastInputTicks = (int)lastInputInfo.dwTime;
                // Example: an uptime of 500,000 ms and last input at 440,000 ms give 60,000 ms
                // idle. If the call fails, idle stays 0 and LastInputTime is the current time.
                idleTicks = systemUptime - lastInputTicks;
            }

            return new IdleTimeInfo
            {
                LastInputTime = DateTime.Now.AddMilliseconds(-1 * idleTicks),
                IdleTime = new TimeSpan(0, 0, 0, 0, idleTicks),
                SystemUptimeMilliseconds = systemUptime,
            };
        }
    }

    public class IdleTimeInfo
    {
        public DateTime LastInputTime { get; internal set; }

        public TimeSpan IdleTime { get; internal set; }

        public int SystemUptimeMilliseconds { get; internal set; }
    }
}

/*
 * Sets the Windows clock through the kernel32 SetLocalTime call, copying a DateTime field by field
 * into the native SYSTEMTIME layout.
 */
using System;
using System.Runtime.InteropServices;

namespace RENSATRA.QQAssistant.Core.Util
{
    public static class ExTime
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            /// <summary>
            /// Field order must match the native struct; wDayOfWeek stays zero because SetLocalTime
            /// ignores it.
            /// </summary>
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        /// <summary>
        /// Sets the system clock to the given local time; needs the right to change it.
        /// </summary>
        public static bool SetDate(DateTime time)
        {
            SYSTEMTIME st = new SYSTEMTIME
            {
                wYear = (ushort)time.Year,
                wMonth = (ushort)time.Month,
                wDay = (ushort)time.Day,
                wHour = (ushort)time.Hour,
                wMinute = (ushort)time.Minute,
                wSecond = (ushort)time.Second,
                wMilliseconds = (ushort)time.Millisecond
            };
            // Returns false when Windows refuses, for example without the privilege to change the
            // time.
            return SetLocalTime(ref st);
        }
    }
}

using System;
using System.Linq;

namespace draraLix.Device.Input
{
    public static class Input
    {
        /// <summary>
        /// Returns the time since the user last pressed a key or moved the mouse
        /// </summary>
        /// <returns>Returns time elapsed from the last user's action</returns>
        public static TimeSpan GetIdleTime()
        {
            uint idleTime = 0;
            SafeNativeMethods.LASTINPUTINFO lastInputInfo = default(SafeNativeMethods.LASTINPUTINFO);
            // cbSize must be set to the struct size before the call, or the call fails.
            lastInputInfo.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(lastInputInfo);
            if (SafeNativeMethods.GetLastInputInfo(ref lastInputInfo))
            {
                // Unsigned subtraction wraps correctly when TickCount rolls over. For example, 5
                // minus 0xFFFFFFF0 gives 21 ms.
                uint envTicks = (uint)(Environment.TickCount);
                idleTime = envTicks - lastInputInfo.dwTime;
            }

            // The value is in milliseconds, and one millisecond is 10,000 ticks. A failed call
            // reports zero idle time.
            return TimeSpan.FromTicks((long)idleTime * TimeSpan.TicksPerMillisecond);
        }
    }
}

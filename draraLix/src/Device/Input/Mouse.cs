namespace draraLix.Device.Input
{
    public struct CursorPos
    {
        public CursorPos(int x, int y)
        {
            X = x;
            Y = y;
        }
        public readonly int X;
        public readonly int Y;
    }

    public static class Mouse
    {
        /// <summary>
        /// Returns the position of the cursor in the current coordinate system
        /// </summary>
        /// <returns>Returns the position of the cursor in the current coordinate system</returns>
        public static CursorPos GetCursorPos()
        {
            SafeNativeMethods.POINT Point = new SafeNativeMethods.POINT();
            // The return value is ignored. If the call fails, the returned position is whatever
            // the POINT holds, which starts as (0,0).
            SafeNativeMethods.GetCursorPos(out Point);
            return new CursorPos(Point.x, Point.y);
        }

    }
}

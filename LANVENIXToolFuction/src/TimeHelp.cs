namespace LANVENIXToolFuction
{
    public static class TimeHelp
    {
        /// <summary>
        /// Milliseconds since the system started.
        /// </summary>
        public static ulong GetTickCount64()
        {
            return (ulong)System.Environment.TickCount64;
        }

        /// <summary>
        /// Returns 0 while less than spanMs has passed since startTick, with secondsLeft set to the
        /// whole seconds still to wait (rounded up); once the span has passed, returns the current
        /// tick.
        /// </summary>
        public static ulong CheckIntervalLeft(ulong startTick, ulong spanMs, ref int secondsLeft)
        {
            ulong now = GetTickCount64();
            if (now - startTick >= spanMs)
            {
                return now;
            }
            secondsLeft = (int)((startTick + spanMs - now + 999) / 1000);
            return 0;
        }
    }
}

namespace TFTPServer.UI.Converters
{
    using System;

    /// <summary>
    /// Contains static methods called by converters.
    /// </summary>
    static class ConvertersHelper
    {

        /// <summary>
        /// Gets the speed in bytes/sec of data transmitting.
        /// </summary>
        /// <param name="started">The started.</param>
        /// <param name="current">The current.</param>
        /// <param name="processed">The processed.</param>
        /// <returns>Speed.</returns>
        public static double GetSpeed(DateTime started, DateTime current, long processed)
        {
            TimeSpan time = current - started;
            // Zero elapsed time counts as one second to avoid dividing by zero. For example,
            // 1,000,000 bytes over 8 s gives 125000 bytes/s, rounded to one decimal.
            var totalSecs = time.TotalSeconds == 0 ? 1 : time.TotalSeconds;
            return Math.Round(processed / totalSecs, 1);
        }

        public static TimeSpan GetRemainTime(DateTime? startTime, long fileSize, long processed)
        {
            if (!startTime.HasValue) return TimeSpan.Zero;
            var speed = GetSpeed(startTime.Value, DateTime.Now, processed);
            var remainSize = fileSize - processed;
            // A speed of zero gives zero remaining time. For example, 3,000,000 bytes left at
            // 125000 bytes/s gives 24 s.
            var remainSecs = speed > 0 ? Convert.ToInt32(remainSize / speed) : 0;
            return new TimeSpan(0, 0, remainSecs);
        }
    }
}

using System;

namespace ModelsMobileCore
{
    public static class StaticHtmlTrafficLogger
    {
        public static  DateTime TrackingStartTime = DateTime.Now;
        public static long TotalBytes;
        static readonly object _lock = new object();

        public static double TotalMegabytes
        {
            get
            {
                // The value is in binary megabytes. For example, 3145728 bytes gives 3.0.
                return TotalBytes/1024f/1024f;
            }
        }

        
public static void LogHtmlTraffic(string activityDetail, long byteSize)
        {
            // The clock restarts on the first bytes after a zero total, so logging 0 bytes leaves
            // it running from its old start. Calls from several threads take turns.
            lock (_lock)
            {
                if (TotalBytes == 0)
                {
                    TrackingStartTime = DateTime.Now;
                }
                TotalBytes += byteSize;
            }
            Console.WriteLine(activityDetail + " " + byteSize);
        }
    }
}

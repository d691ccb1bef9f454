// Part of the plain Android stand-in (Mono.Android): Android.Util -- Log (kept by the device, Device.LogLines),
// DisplayMetrics of the stand-in's screen, IAttributeSet of layout elements.
using System;
using Android.Host;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The stand-in's screen: 720 x 1280 pixels at density 1 (160 dpi).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        internal const int ScreenWidth = 720;
        internal const int ScreenHeight = 1280;

        public DisplayMetrics()
        {
            SetToDefaults();
        }

        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        public void SetToDefaults()
        {
            Density = 1f;
            ScaledDensity = 1f;
            DensityDpi = 160;
            WidthPixels = ScreenWidth;
            HeightPixels = ScreenHeight;
            Xdpi = 160f;
            Ydpi = 160f;
        }
    }

    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7
    }

    /// <summary>Lines go to the device's log (Device.LogLines; also the console when Device.EchoLog).</summary>
    public static class Log
    {
        static int Write(LogPriority priority, string tag, string msg)
        {
            var d = Device.Current;
            string line = priority.ToString()[0] + "/" + tag + ": " + msg;
            if (d != null)
                d.Log(line);
            return line.Length;
        }

        public static int Verbose(string tag, string msg) { return Write(LogPriority.Verbose, tag, msg); }
        public static int Debug(string tag, string msg) { return Write(LogPriority.Debug, tag, msg); }
        public static int Info(string tag, string msg) { return Write(LogPriority.Info, tag, msg); }
        public static int Warn(string tag, string msg) { return Write(LogPriority.Warn, tag, msg); }
        public static int Error(string tag, string msg) { return Write(LogPriority.Error, tag, msg); }
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) { return Write(LogPriority.Error, tag, msg + "\n" + tr); }
        public static int Debug(string tag, string format, params object[] args) { return Write(LogPriority.Debug, tag, string.Format(format, args)); }
        public static int Info(string tag, string format, params object[] args) { return Write(LogPriority.Info, tag, string.Format(format, args)); }
        public static int Warn(string tag, string format, params object[] args) { return Write(LogPriority.Warn, tag, string.Format(format, args)); }
        public static int Error(string tag, string format, params object[] args) { return Write(LogPriority.Error, tag, string.Format(format, args)); }
    }
}

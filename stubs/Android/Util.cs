// Part of the plain Android stand-in (Mono.Android): Android.Util -- DisplayMetrics of the stand-in's screen,
// IAttributeSet of layout elements.
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The stand-in's screen: density 1 (160 dpi).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics()
        {
            SetToDefaults();
        }

        public float ScaledDensity { get; set; }

        public void SetToDefaults()
        {
            ScaledDensity = 1f;
        }
    }
}

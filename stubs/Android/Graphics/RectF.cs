// Stands for Android.Graphics.RectF of Mono.Android: a rectangle of float edges.
namespace Android.Graphics
{
    public class RectF : Java.Lang.Object
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float Width()
        {
            return Right - Left;
        }

        public float Height()
        {
            return Bottom - Top;
        }
    }
}

// Stands for Android.Graphics.Canvas of Mono.Android: draws into a mutable Bitmap through a SkiaSharp SKCanvas.
namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            if (!bitmap.IsMutable)
                throw new Java.Lang.IllegalStateException("Immutable bitmap passed to Canvas constructor");
            bitmap.Pixels("Canvas: trying to use a recycled bitmap");
            _bitmap = bitmap;
        }

        public int Width { get { return _bitmap.Width; } }
        public int Height { get { return _bitmap.Height; } }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            var pixels = _bitmap.Pixels("Canvas: trying to use a recycled bitmap");
            using (var canvas = new SkiaSharp.SKCanvas(pixels))
            using (var skPaint = paint.ToSKPaint())
            {
                canvas.DrawCircle(cx, cy, radius, skPaint);
            }
            pixels.NotifyPixelsChanged();
        }
    }
}

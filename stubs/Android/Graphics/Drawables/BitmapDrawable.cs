// Stands for Android.Graphics.Drawables.BitmapDrawable of Mono.Android: a Drawable showing a Bitmap,
// as large as the bitmap (the stand-in's screen density matches the bitmaps').
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }

        public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
        public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }
    }
}

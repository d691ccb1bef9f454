// Stands for Android.Graphics.Drawables.Drawable of Mono.Android: something an ImageView shows.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>-1 when the drawable has no size of its own.</summary>
        public virtual int IntrinsicWidth { get { return -1; } }
        public virtual int IntrinsicHeight { get { return -1; } }
    }
}

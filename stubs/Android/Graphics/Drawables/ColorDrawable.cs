// Stands for Android.Graphics.Drawables.ColorDrawable of Mono.Android: a Drawable of one colour (no size of its own).
namespace Android.Graphics.Drawables
{
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}

// Stands for Android.Graphics.Paint of Mono.Android: colour, anti-aliasing, style and stroke width,
// handed to a SkiaSharp SKPaint when drawing.
using SkiaSharp;

namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        Style _style = Style.Fill;

        public bool AntiAlias { get; set; }
        public Color Color { get; set; } = new Color(0, 0, 0, 255);
        /// <summary>0 draws a hairline.</summary>
        public float StrokeWidth { get; set; }

        public void SetStyle(Style style)
        {
            _style = style;
        }

        internal SKPaint ToSKPaint()
        {
            return new SKPaint
            {
                IsAntialias = AntiAlias,
                Color = Color.ToSKColor(),
                Style = _style.PaintStyle,
                StrokeWidth = StrokeWidth
            };
        }

        /// <summary>Stands for the Java enum Paint.Style.</summary>
        public sealed class Style : Java.Lang.Object
        {
            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);

            internal SKPaintStyle PaintStyle { get; private set; }

            Style(SKPaintStyle paintStyle)
            {
                PaintStyle = paintStyle;
            }
        }
    }
}

// Stands for Android.Graphics.Matrix of Mono.Android: a 3x3 transform held as a SkiaSharp SKMatrix
// (a new one is the identity, as an ImageView's image matrix is here).
using SkiaSharp;

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
        SKMatrix _matrix = SKMatrix.Identity;

        internal SKMatrix Value { get { return _matrix; } }

        /// <summary>Follows the transform with a rotation about the origin, in degrees (clockwise on screen).</summary>
        public bool PostRotate(float degrees)
        {
            _matrix = _matrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }

        /// <summary>Maps rect in place to the bounds of its transformed corners; true if it stays a rectangle.</summary>
        public bool MapRect(RectF rect)
        {
            var mapped = _matrix.MapRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom));
            rect.Left = mapped.Left;
            rect.Top = mapped.Top;
            rect.Right = mapped.Right;
            rect.Bottom = mapped.Bottom;
            if (_matrix.Persp0 != 0 || _matrix.Persp1 != 0)
                return false;
            return (_matrix.SkewX == 0 && _matrix.SkewY == 0 && _matrix.ScaleX != 0 && _matrix.ScaleY != 0)
                || (_matrix.ScaleX == 0 && _matrix.ScaleY == 0 && _matrix.SkewX != 0 && _matrix.SkewY != 0);
        }
    }
}

// Stands for Android.Graphics.Bitmap of Mono.Android: the pixels live in a SkiaSharp SKBitmap.
// As on Android, Dispose only lets go of the managed peer (a view may still show the bitmap);
// Recycle is what frees the pixels.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap _pixels;
        readonly Config _config;

        internal Bitmap(SKBitmap pixels, Config config, bool isMutable)
        {
            _pixels = pixels;
            _config = config;
            Width = pixels.Width;
            Height = pixels.Height;
            IsMutable = isMutable;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        internal bool IsMutable { get; private set; }

        internal SKBitmap Pixels(string whenRecycled)
        {
            if (_pixels == null)
                throw new Java.Lang.IllegalStateException(whenRecycled);
            return _pixels;
        }

        /// <summary>A new mutable bitmap, fully transparent.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var pixels = new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul));
            pixels.Erase(SKColors.Transparent);
            return new Bitmap(pixels, config, true);
        }

        /// <summary>
        /// Scales src to the given size (bilinear when filter is set). The same size gives back an
        /// immutable src itself; any other result is a new mutable bitmap.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var source = src.Pixels("Can't call createBitmap on a recycled bitmap");
            if (dstWidth == src.Width && dstHeight == src.Height && !src.IsMutable)
                return src;
            var scaled = new SKBitmap(source.Info.WithSize(dstWidth, dstHeight));
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
            source.ScalePixels(scaled, sampling);
            return new Bitmap(scaled, src._config, true);
        }

        /// <summary>
        /// The width by height part of source at x, y, transformed by m (null: none) into a new mutable
        /// bitmap as large as the transformed part. The whole of an immutable source untransformed is
        /// source itself.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0)
                throw new Java.Lang.IllegalArgumentException("x and y must be >= 0");
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            if (x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            var pixels = source.Pixels("Can't call createBitmap on a recycled bitmap");
            var matrix = m == null ? SKMatrix.Identity : m.Value;
            if (!source.IsMutable && x == 0 && y == 0 && width == source.Width && height == source.Height && matrix.IsIdentity)
                return source;

            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int newWidth = System.Math.Max(1, (int)System.Math.Round(bounds.Width));
            int newHeight = System.Math.Max(1, (int)System.Math.Round(bounds.Height));
            var result = new SKBitmap(pixels.Info.WithSize(newWidth, newHeight));
            result.Erase(SKColors.Transparent);
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(pixels))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling, null);
            }
            return new Bitmap(result, source._config, true);
        }

        public Bitmap Copy(Config config, bool isMutable)
        {
            var copy = Pixels("Can't copy a recycled bitmap").Copy(config.ColorType);
            return copy == null ? null : new Bitmap(copy, config, isMutable);
        }

        public Config GetConfig()
        {
            return _config;
        }

        /// <summary>Writes the bitmap to the stream in the given format; quality is 0..100.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (quality < 0 || quality > 100)
                throw new Java.Lang.IllegalArgumentException("quality must be 0..100");
            var pixels = Pixels("Can't compress a recycled bitmap");
            using (var image = SKImage.FromBitmap(pixels))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            if (_pixels != null)
            {
                _pixels.Dispose();
                _pixels = null;
            }
        }

        /// <summary>Stands for the Java enum Bitmap.Config.</summary>
        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config(SKImageInfo.PlatformColorType);

            internal SKColorType ColorType { get; private set; }

            Config(SKColorType colorType)
            {
                ColorType = colorType;
            }
        }

        /// <summary>Stands for the Java enum Bitmap.CompressFormat.</summary>
        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            internal SKEncodedImageFormat Format { get; private set; }

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }
        }
    }
}

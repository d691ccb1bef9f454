// Stands for Android.Graphics.BitmapFactory of Mono.Android: decodes image files with a SkiaSharp
// SKCodec, honouring a bounds-only decode and the sample size of its Options. Decoded
// bitmaps are ARGB_8888 and immutable, as by default on Android.
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            /// <summary>Only OutWidth and OutHeight are filled (the picture's own size); no bitmap is returned.</summary>
            public bool InJustDecodeBounds { get; set; }
            /// <summary>Values below 1 count as 1; others are rounded down to a power of 2.</summary>
            public int InSampleSize { get; set; }
            /// <summary>-1 when decoding failed; after a full decode, the bitmap's size.</summary>
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName)
        {
            return DecodeFile(pathName, null);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            using (var data = pathName == null ? null : SKData.Create(pathName))
            {
                return Decode(data, opts);
            }
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts)
        {
            return Task.Run(() => DecodeFile(pathName, opts));
        }

        static Bitmap Decode(SKData data, Options opts)
        {
            using (var codec = data == null ? null : SKCodec.Create(data))
            {
                if (opts != null)
                {
                    opts.OutWidth = codec == null ? -1 : codec.Info.Width;
                    opts.OutHeight = codec == null ? -1 : codec.Info.Height;
                }
                if (codec == null || (opts != null && opts.InJustDecodeBounds))
                    return null;

                int sampleSize = 1;
                while (opts != null && sampleSize * 2 <= opts.InSampleSize)
                    sampleSize *= 2;
                var config = Bitmap.Config.Argb8888;
                int width = System.Math.Max(1, codec.Info.Width / sampleSize);
                int height = System.Math.Max(1, codec.Info.Height / sampleSize);

                // The codec decodes straight to a reduced size where it can (JPEG: 1/2, 1/4, 1/8);
                // what is still larger than asked for is scaled down afterwards.
                var decodeSize = sampleSize == 1 ? codec.Info.Size : codec.GetScaledDimensions(1f / sampleSize);
                var alphaType = codec.Info.AlphaType == SKAlphaType.Opaque ? SKAlphaType.Opaque : SKAlphaType.Premul;
                var pixels = SKBitmap.Decode(codec, new SKImageInfo(decodeSize.Width, decodeSize.Height, config.ColorType, alphaType));
                if (pixels == null)
                    return null;
                if (decodeSize.Width > width + 1 || decodeSize.Height > height + 1)
                {
                    var scaled = new SKBitmap(pixels.Info.WithSize(width, height));
                    pixels.ScalePixels(scaled, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None));
                    pixels.Dispose();
                    pixels = scaled;
                }
                if (opts != null)
                {
                    opts.OutWidth = pixels.Width;
                    opts.OutHeight = pixels.Height;
                }
                return new Bitmap(pixels, config, false);
            }
        }
    }
}

// Stands for Android.Media.ExifInterface of Mono.Android: reads a picture's EXIF orientation (through SkiaSharp's
// SKCodec; 0, undefined, when the file is no picture); other tags are not read, so they answer the default.
using SkiaSharp;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly int _orientation;

        public ExifInterface(string filename)
        {
            using (var codec = SKCodec.Create(filename))
            {
                _orientation = codec == null ? (int)Orientation.Undefined : (int)codec.EncodedOrigin;
            }
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            return tag == TagOrientation ? _orientation : defaultValue;
        }
    }

    /// <summary>The values of the EXIF orientation tag.</summary>
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }
}

using System;
using System.Threading.Tasks;
using Android.Graphics;

namespace HorizonForAndroid
{
    /// <summary>
    /// Loads photos from disk at a size fit for display or upload, without decoding the full
    /// resolution picture first.
    /// </summary>
    public static class HorizonPhotoBitmapUtils
    {
        /// <summary>
        /// Reads only the picture's bounds (OutWidth, OutHeight); no pixels are decoded. The same
        /// options are then handed to LoadScaledDownPhotoFromPathForDisplayAsync.
        /// </summary>
        public static async Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(string pathToPhoto)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            await BitmapFactory.DecodeFileAsync(pathToPhoto, options);
            return options;
        }

        /// <summary>
        /// Decodes with the largest power-of-two sample size that still keeps both sides at or
        /// above the requested size, so a 4000 by 3000 photo asked for at 1200 by 1200 decodes at
        /// 2000 by 1500, then brings that down with ResizeImage: the result fits within reqWidth by
        /// reqHeight, keeps its aspect ratio and is never enlarged.
        /// </summary>
        public static async Task<Bitmap> LoadScaledDownPhotoFromPathForDisplayAsync(string pathToPhoto, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                while ((halfHeight / inSampleSize) >= reqHeight && (halfWidth / inSampleSize) >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;

            var decoded = await BitmapFactory.DecodeFileAsync(pathToPhoto, options);
            if (decoded == null || (decoded.Width <= reqWidth && decoded.Height <= reqHeight))
                return decoded;

            using (decoded)
                return ResizeImage(decoded, reqWidth, reqHeight);
        }

        /// <summary>
        /// Returns a new bitmap that fits within maxWidth by maxHeight, keeping the aspect ratio. A
        /// bitmap that already fits keeps its size; it is never enlarged.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap sourceImage, int maxWidth, int maxHeight)
        {
            float ratio = GetConstrainedImageShrunkRatio(sourceImage.Width, sourceImage.Height, maxWidth, maxHeight);
            int newWidth = Math.Max(1, (int)Math.Round(sourceImage.Width * ratio));
            int newHeight = Math.Max(1, (int)Math.Round(sourceImage.Height * ratio));

            return Bitmap.CreateScaledBitmap(sourceImage, newWidth, newHeight, true);
        }

        /// <summary>
        /// The factor by which an image of width by height shrinks to fit within maxWidth by
        /// maxHeight: 1200 by 900 into 640 by 640 gives 0.5333. Never more than 1.
        /// </summary>
        public static float GetConstrainedImageShrunkRatio(int width, int height, int maxWidth, int maxHeight)
        {
            float ratio = Math.Min((float)maxWidth / (float)width, (float)maxHeight / (float)height);
            return Math.Min(1f, ratio);
        }
    }
}

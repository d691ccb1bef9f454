// Stands for Plugin.Media (Xam.Plugin.Media) on Android. The stand-in device's camera takes the picture of
// the device setting Android.Host.Device.CameraPicturePath and its gallery returns GalleryPicturePath (no
// picture set: the user cancelled, and the task gives null). As the plug-in does, the picture is copied to
// the app's external Pictures folder, turned upright by its EXIF orientation and saved at the asked JPEG
// quality; SaveToAlbum also keeps a copy in the public Pictures folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Host;
using Android.Media;
using Plugin.Media.Abstractions;
using AndroidEnvironment = Android.OS.Environment;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>The stand-in device has a camera and a gallery.</summary>
        public bool IsCameraAvailable { get { return true; } }
        public bool IsPickPhotoSupported { get { return true; } }

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
        {
            var picture = Device.Current == null ? null : Device.Current.CameraPicturePath;
            if (picture == null)
                return null;
            var name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";
            var folder = Application.Context.GetExternalFilesDir(AndroidEnvironment.DirectoryPictures).AbsolutePath;
            var albumFolder = options.SaveToAlbum ? AndroidEnvironment.GetExternalStoragePublicDirectory(AndroidEnvironment.DirectoryPictures).AbsolutePath : null;
            return await Task.Run(() =>
            {
                var path = Store(picture, folder, name, options.CompressionQuality);
                if (albumFolder != null)
                {
                    Directory.CreateDirectory(albumFolder);
                    File.Copy(path, UniquePath(albumFolder, name));
                }
                return new MediaFile(path);
            }, token);
        }

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken))
        {
            var picture = Device.Current == null ? null : Device.Current.GalleryPicturePath;
            if (picture == null)
                return null;
            var folder = Application.Context.GetExternalFilesDir(AndroidEnvironment.DirectoryPictures).AbsolutePath;
            int quality = options == null ? 100 : options.CompressionQuality;
            return await Task.Run(() => new MediaFile(Store(picture, folder, System.IO.Path.GetFileName(picture), quality)), token);
        }

        /// <summary>Copies the picture into the folder; rotates and re-encodes it when it is turned or quality is below 100.</summary>
        static string Store(string picture, string folder, string name, int quality)
        {
            Directory.CreateDirectory(folder);
            var path = UniquePath(folder, name);
            File.Copy(picture, path);

            int degrees = 0;
            switch ((Orientation)new ExifInterface(path).GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal))
            {
                case Orientation.Rotate90: degrees = 90; break;
                case Orientation.Rotate180: degrees = 180; break;
                case Orientation.Rotate270: degrees = 270; break;
            }
            if (degrees == 0 && quality >= 100)
                return path;

            var bitmap = BitmapFactory.DecodeFile(path);
            if (bitmap == null)
                return path;
            if (degrees != 0)
            {
                var matrix = new Matrix();
                matrix.PostRotate(degrees);
                var rotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                bitmap.Recycle();
                bitmap = rotated;
            }
            using (var stream = File.Create(path))
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, Math.Max(0, Math.Min(100, quality)), stream);
            bitmap.Recycle();
            return path;
        }

        static string UniquePath(string folder, string name)
        {
            var path = System.IO.Path.Combine(folder, name);
            for (int i = 1; File.Exists(path); i++)
                path = System.IO.Path.Combine(folder, System.IO.Path.GetFileNameWithoutExtension(name) + "_" + i + System.IO.Path.GetExtension(name));
            return path;
        }
    }
}

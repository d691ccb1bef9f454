// Stands for Plugin.Media.Abstractions: the options the app passes to the camera and the gallery, the
// media file it gets back, and the plug-in's interface.
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        /// <summary>Also keep a copy in the device's public Pictures folder.</summary>
        public bool SaveToAlbum { get; set; }
        /// <summary>JPEG quality 0..100 the photo is saved at; 100 keeps the picture as taken.</summary>
        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>The picture's copy in the app's own Pictures folder.</summary>
        public string Path { get; private set; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken));
    }
}

// Stands in for Plugin.Media: this machine has no camera, and the gallery answers as a user who picked nothing.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear
    }

    public enum PhotoSize
    {
        Medium
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool SaveToAlbum { get; set; }
        public string Name { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MachineMedia();
    }

    internal class MachineMedia : IMedia
    {
        public bool IsCameraAvailable => false;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // The exception comes from the call itself. The plugin's method is async and faults
            // the returned task instead, so only code that awaits the call at once sees no
            // difference.
            throw new NotSupportedException("No camera on this machine");
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            Console.Out.WriteLine("Pick photo: no photo picked");
            return Task.FromResult<MediaFile>(null);
        }
    }
}

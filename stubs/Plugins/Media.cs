// Stand-in for Plugin.Media (Xam.Plugin.Media): taking a photo reads the path of an image file as
// one line of input and returns that file; an empty answer or the end of input cancels.
using System.IO;
using System.Threading.Tasks;
using Jalvalia.Stubs;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool AllowCropping { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public class MediaFile : System.IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new ConsoleCamera();
    }

    class ConsoleCamera : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            await Task.Yield();
            var path = Prompt.Ask("[camera] path of the photo (empty to cancel)")?.Trim();
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path);
        }
    }
}

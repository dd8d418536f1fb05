// Stand-ins for the classes the phone's platform project registers with DependencyService: the
// toolbar badge, launching another app, closing the app and the log print; image resizing does the
// real work with SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using Jalvalia.Logger;
using Jalvalia.Services.IService;
using Jalvalia.Stubs;
using SkiaSharp;
using Xamarin.Forms;

namespace Jalvalia.Host
{
    class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor) =>
            Prompt.Show($"[badge] {page.GetType().Name} {item.Text}: {value}");
    }

    class OpenAppService : IOpenAppService
    {
        public Task<bool> Launch(string uri)
        {
            Prompt.Show("[launch] " + uri);
            return Task.FromResult(true);
        }
    }

    class AndroidMethodsService : IAndroidMethodsService
    {
        public void CloseApp() => Phone.Close();
    }

    /// <summary>
    /// Scales an image down so neither side exceeds the limit; PNG stays PNG, anything else becomes
    /// JPEG. Data that is not an image comes back as it was.
    /// </summary>
    class ImageResizerService : IImageResizerService
    {
        public byte[] ResizeImage(byte[] imageData, float maxWidthHeight)
        {
            using (var codec = SKCodec.Create(new MemoryStream(imageData)))
            {
                if (codec == null)
                    return imageData;
                var format = codec.EncodedFormat == SKEncodedImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
                using (var original = SKBitmap.Decode(codec))
                {
                    var scale = Math.Min(1f, maxWidthHeight / Math.Max(original.Width, original.Height));
                    var size = new SKImageInfo(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
                    using (var resized = original.Resize(size, new SKSamplingOptions(SKCubicResampler.Mitchell)))
                    using (var image = SKImage.FromBitmap(resized))
                    using (var data = image.Encode(format, 90))
                        return data.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Each log is named after the file that asked for it and appends to jalvalia.log in the data
    /// folder.
    /// </summary>
    class LogManager : ILogManager
    {
        static readonly object Gate = new object();

        public ILogLogger GetLog(string callerFilePath = "") =>
            new FileLog(Path.GetFileNameWithoutExtension(callerFilePath.Replace('\\', '/')));

        class FileLog : ILogLogger
        {
            readonly string name;

            public FileLog(string name) { this.name = name; }

            public void Error(string message) => Write("ERROR", message);

            public void Fatal(string message) => Write("FATAL", message);

            void Write(string level, string message)
            {
                lock (Gate)
                {
                    Directory.CreateDirectory(Phone.DataFolder);
                    File.AppendAllText(Path.Combine(Phone.DataFolder, "jalvalia.log"), $"{DateTime.Now:s} {level} {name}: {message}\n");
                }
            }
        }
    }
}

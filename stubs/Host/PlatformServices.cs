// Stand-in for the Xamarin.Forms platform's services (what Forms.Init sets up on a phone): the
// main thread, timers, named sizes, opening a URI, the app's storage, the saved application
// properties and the system resources. The platform is Android, as the app's platform code is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jalvalia.Stubs;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Jalvalia.Host
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Client = new HttpClient();

        public bool IsInvokeRequired => !Phone.MainThread.IsCurrent;

        /// <summary>
        /// Always Light here, where Android reports Dark while the phone's night mode is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Phone.MainThread.Post(action);

        public Ticker CreateTicker() => new TimerTicker();

        /// <summary>
        /// Only these four assemblies are searched here, where Android hands Forms every assembly
        /// loaded in the app domain.
        /// </summary>
        public Assembly[] GetAssemblies() => new[]
        {
            typeof(Element).Assembly,
            typeof(Xamarin.Forms.Xaml.Extensions).Assembly,
            typeof(App).Assembly,
            typeof(PlatformServices).Assembly
        };

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 16;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here, where Android passes it on to the download; a
        /// failing status also throws here instead of giving null.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Client.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        /// <summary>
        /// Only prints the address, where Android opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Prompt.Show("[open] " + uri);

        /// <summary>
        /// The callback runs on the main thread; it repeats while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.MainThread.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Phone.Close();

        /// <summary>
        /// A fixed 100 by 40 whatever the view and constraints, where Android measures the native
        /// view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => Phone.MainThread.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    /// <summary>
    /// The app's own storage (the image cache uses it): the folder "store" in the data folder.
    /// </summary>
    class FolderStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.DataFolder, "store", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>
    /// Application.Properties, kept as JSON in the data folder.
    /// </summary>
    class PropertiesStore : IDeserializer
    {
        static string FilePath => Path.Combine(Phone.DataFolder, "properties.json");

        /// <summary>
        /// The properties of the app running now; an app ended before no longer saves its own.
        /// </summary>
        static IDictionary<string, object> current;

        public static void Forget() => current = null;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            current = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : new Dictionary<string, object>();
            return Task.FromResult(current);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            if (properties != current)
                return Task.CompletedTask;
            Directory.CreateDirectory(Phone.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties, Formatting.Indented));
            return Task.CompletedTask;
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here, where Android fills it with the device's styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

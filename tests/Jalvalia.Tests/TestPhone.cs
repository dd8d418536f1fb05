using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalvalia.Host;
using Jalvalia.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvalia.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in, as the program does, with a fresh data folder; the
    /// dialogs' answers are scripted and what the phone prints is kept.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly TextWriter originalOut = Console.Out;
        readonly TextReader originalIn = Console.In;

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "jalvalia-tests", Guid.NewGuid().ToString("N"));

        public App App { get; private set; }

        /// <summary>
        /// The backend stand-in runs in the test process on a free loopback port, for the whole
        /// run; the app's addresses point at it before any of its code runs.
        /// </summary>
        [ModuleInitializer]
        internal static void StartBackend()
        {
            var backend = Backend.Create("http://127.0.0.1:0");
            backend.StartAsync().GetAwaiter().GetResult();
            var address = backend.Urls.First();
            Environment.SetEnvironmentVariable("JALVALIA_BASE_URI", address);
            Environment.SetEnvironmentVariable("JALVALIA_PARTNER_URI", address);
            Environment.SetEnvironmentVariable("JALVALIA_YOUTUBE_URI", address + "/youtube/v3");
        }

        public TestPhone(params string[] answers)
        {
            Answer(answers);
            Console.SetOut(TextWriter.Synchronized(output));
        }

        /// <summary>
        /// The lines the next dialogs read; after them, every dialog takes its cancel choice.
        /// </summary>
        public void Answer(params string[] answers) => Console.SetIn(new StringReader(string.Join("\n", answers)));

        public TestPhone Start()
        {
            App = Phone.Start(DataFolder);
            return this;
        }

        public string Output => output.ToString();

        public void Dispose()
        {
            Console.SetOut(originalOut);
            Console.SetIn(originalIn);
        }
    }
}

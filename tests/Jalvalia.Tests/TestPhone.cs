using System;
using System.IO;
using Jalvalia.Host;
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

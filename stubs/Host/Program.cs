// The start of the program: runs the app on the phone stand-in until the app closes itself or the
// program is interrupted. Ctrl+C closes the app (OnSleep first); Ctrl+Z sends it to the background
// (OnSleep) and fg brings it back (OnResume). JALVALIA_DATA moves the data folder.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Jalvalia.Host
{
    static class Program
    {
        static int Main()
        {
            var dataFolder = Environment.GetEnvironmentVariable("JALVALIA_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jalvalia");
            Phone.Start(dataFolder);

            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                Phone.Close();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTSTP, context => Phone.Sleep()))
            using (PosixSignalRegistration.Create(PosixSignal.SIGCONT, context => Phone.Resume()))
                Phone.Closed.WaitOne();
            return 0;
        }
    }
}

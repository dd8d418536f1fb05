using System.Runtime.CompilerServices;

namespace Jalvalia.Logger
{
    /// <summary>
    /// Implemented by the platform and fetched through DependencyService. The log is named after
    /// the file that asks for it.
    /// </summary>
    public interface ILogManager
    {
        ILogLogger GetLog([CallerFilePath] string callerFilePath = "");
    }
}

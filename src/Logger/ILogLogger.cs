/*
 * Writes messages to a log at two severities, error and fatal.
 */
namespace Jalvalia.Logger
{
    public interface ILogLogger
    {
        void Error(string message);
        void Fatal(string message);
    }
}

/*
 * Logger abstraction; IsEnabled lets callers skip building messages for disabled levels.
 */
namespace TorneVik.Common
{
    public interface ILogger
    {
        bool IsEnabled(LogLevel level);

        void Log(LogLevel level, string message);
    }
}

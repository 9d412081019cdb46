/*
 * Hands out an ILogger for a named context string.
 */
namespace TorneVik.Common
{
    public interface ILoggerFactory
    {
        ILogger GetLogger(string context);
    }
}

namespace TorneVik.Common
{
    /// <summary>
    /// Severity of a log line, from least (Trace) to most severe (Fatal).
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}

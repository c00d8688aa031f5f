namespace DALMELIO.Core
{

    /// <summary>
    /// Seviye tanımlarını içerir.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values rise with severity, and OFF (6) is above Fatal.
        /// </summary>
        All = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5,
        OFF = 6
    }
}

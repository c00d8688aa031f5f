namespace DALMELIO.Core
{

    /// <summary>
    /// Seviye tanımlarını içerir.
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Critical = 5,
        OFF = 6
    }
}

/// <summary>
/// Holds version parts as string constants; FullVersion is Major, Minor and Build joined with dots.
/// </summary>
public static class FrameworkVers
{
    public const string Major = "7";
    public const string Minor = "8";
    public const string Build = "1";
    public const string BuildTime = "628";
    public const string FullVersion = "7.8.1";
}

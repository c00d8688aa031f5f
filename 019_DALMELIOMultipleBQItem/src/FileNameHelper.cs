namespace DALMELIO.MultipleBQItem
{
    /// <summary>
    /// Short forms of paths for display.
    /// </summary>
    public static class FileNameHelper
    {
        /// <summary>
        /// The file name part of a path (the text after the last separator).
        /// </summary>
        public static string GetSubStringFromPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            var p = path.Replace('/', '\\');
            return p.Substring(p.LastIndexOf('\\') + 1);
        }
    }
}

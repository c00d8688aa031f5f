using CommandLine;
using DALMELIO.Core.Service;

namespace DALMELIO
{
    /// <summary>
    /// Reads the shell's command line into the options object: -r, -t, -G, -d, -l by their
    /// [Option] attributes; everything else (-app and its argument, a file path) is left for
    /// MainWindow, which reads the raw arguments from InputArgs.
    /// </summary>
    public static class StartOptions
    {
        public static void Parse(string[] args, Options options)
        {
            using (var parser = new Parser(s =>
            {
                s.IgnoreUnknownArguments = true;
                s.HelpWriter = null;
            }))
            {
                parser.ParseArguments(() => options, args);
            }
            options.InputArgs = args;
        }
    }
}

/*
 * Describes command-line options for the CommandLine parser. Five properties are bound to short
 * and long switches: input file, type, procurement flag, description and log level. Logo path,
 * icon path and raw arguments carry no attribute and are set in code. GEB7OptionsService holds one
 * Options instance.
 */
using CommandLine;
using CommandLine.Text;
using System.Windows;
using System.IO;

namespace DALMELIO.Core.Service
{
    public class Options
    {
        [Option('r', "read", MetaValue = "File", HelpText = "输入数据文件")]
        public string InputFile { get; set; }
        [Option('t', "type", HelpText = "招标或者投标")]
        public string SlnType { get; set; }

        [Option('G', "Gtype", HelpText = "是或者否")]
        public string IsGovernmentProcurement { get; set; }

        [Option('d', "Dsc", HelpText = "政府采购招标编制工具")]
        public string SlnDsc { get; set; }

        [Option('l', "LogLevel", HelpText = "日志等级")]
        public string LogLevel { get; set; }

        public string SlnLogoPath { get; set; }
        public string SlnIconPath { get; set; }
        public string[] InputArgs { get; set; }
    }
    public class GEB7OptionsService
    {
        public Options options = new Options();
        public GEB7OptionsService()
        {

        }

    }
}

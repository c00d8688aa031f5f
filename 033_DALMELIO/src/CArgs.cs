using System;
using System.Text;
using DALMELIO.ViewModels;
using Newtonsoft.Json;

namespace DALMELIO
{
    /// <summary>
    /// The "-app" argument: Base64 of the UTF-8 JSON {act:{Task,SlnPath,Template,AppVers}, starter:{ProcessId}}.
    /// </summary>
    public class CArgs
    {
        public ArgsTask act { get; set; }

        /// <summary>
        /// The process that started this one with "-app"; it is ended once this window is shown.
        /// </summary>
        public Starter starter { get; set; }

        public static CArgs FromArg(string arg)
        {
            return JsonConvert.DeserializeObject<CArgs>(Encoding.UTF8.GetString(Convert.FromBase64String(arg)));
        }

        public string ToArg()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }
    }

    public class Starter
    {
        public int ProcessId { get; set; }
    }

    /// <summary>
    /// One launch task: 新建招标, 新建投标, 打开 or 双击打开, with the project path, the template of a new
    /// project and the tool version the project or template needs.
    /// </summary>
    public class ArgsTask
    {
        public string Task { get; set; }
        public string SlnPath { get; set; }
        public Template Template { get; set; }
        public string AppVers { get; set; }
    }
}

using DALMELIO.Core;
using static DALMELIO.Core.Util.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALMELIO.BQItem2.Generate
{
    public static class ConvertToPDF
    {
        /// <summary>
        /// 通过数据库文件生成PDF文件 
        /// </summary>
        public static bool Run(string src,string dest, Core.ViewModels.DataModel model)
        {
            // Builds the PDF from src. The template comes from WordDir\清单\招标 for 招标
            // solutions and from WordDir\清单\投标 otherwise. A dest that contains 控制价 overrides both
            // with WordDir\清单\控制价.
            var processor = new Core.Reports2.ReportPreProcessor();
            var templateParameters = new List<Core.Reports2.IParameter>();

            var p1 = new Core.Reports2.Parameter();
            p1.Name = "项目名称";
            p1.Value = model.GetValueAsString("项目名称");

            templateParameters.Add(p1);
            string reportxml = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "工程量清单模板.xml");
            // This branch always replaces the path assigned just above.
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.招标)
            {
               
                reportxml = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "招标", "工程量清单模板.xml");
            }
            else
            {
                reportxml = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "投标", "工程量清单模板.xml");
            }
            if (dest.Contains("控制价"))
            {
                reportxml = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "控制价", "工程量清单模板.xml");
            }
            var process = processor.PreProcess(reportxml, src, templateParameters,"SQLITE");
            var rc = new Core.Reports2.ReportController();

            // dest is relative to WordDir. The template, by contrast, is fixed by solution type
            // and name.
            var destfile = System.IO.Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dest);

            // An open copy of the output is closed, then deleted before writing. A file still in
            // use after the close (held by another program) ends the run with false.
            if (System.IO.File.Exists(destfile))
            {
                Core.Util.DocumentHelper.CloseFile(destfile);
                bool b = true;
                while (b)
                {
                    if (Core.Util.DocumentHelper.IsFileInUse(destfile))
                    {
                        Core.Util.DocumentHelper.CloseFile(destfile);
                        if (Core.Util.DocumentHelper.IsFileInUse(destfile))
                            return false;
                    }
                    else
                    {
                        System.IO.File.Delete(destfile);
                        b = false;
                    }
                }
            }

            // Returns CreatePDF's own success flag.
            return rc.CreatePDF(process, destfile);
        }
    }
}

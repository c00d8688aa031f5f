/*
 * Renders bill-of-quantities XML into a PDF under the solution's working directory. Run picks a
 * report template by solution type. A destination name containing 控制价 switches it to the
 * control-price template. The chosen template is preprocessed with the source XML and one
 * project-name parameter. Any existing PDF at the target is released and deleted before the report
 * controller writes the new one. Run returns false when the old file stays locked.
 */
using DALMELIO.Core;
using DALMELIO.Core.Excel;
using DALMELIO.Core.Reports2;
using DALMELIO.Core.Unity;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALMELIO.BQItem.Generate
{
    public static class ConvertToPDF
    {
        public static bool Run(string src, string dest, DataModel model)
        {
            ReportPreProcessor pre = new ReportPreProcessor();
            List<IParameter> parameters = new List<IParameter>();
            // The only report parameter carries the model's 项目名称 value into the template.
            IParameter p = new Parameter();
            p.Name = "项目名称";
            p.Value = model.GetValueAsString("项目名称");
            parameters.Add(p);
            string templatePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "工程量清单模板.xml");
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.Tender)
            {
                templatePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "招标", "工程量清单模板.xml");
            }
            else
            {
                templatePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "投标", "工程量清单模板.xml");
            }
            // This check runs after the solution-type choice, so it wins over it: a destination
            // such as 清单/控制价.pdf uses the 控制价 folder for either solution type.
            if (dest.Contains("控制价"))
            {
                templatePath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "清单", "控制价", "工程量清单模板.xml");
            }
            IReport report = pre.PreProcess(templatePath,
                src, parameters, "XML");

            ReportController controller = new ReportController();
            // dest is relative to the working directory; the same combined path is checked,
            // deleted and written.
            string pdfPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, dest);
            if (File.Exists(pdfPath))
            {
                DocumentHelper.CloseFile(pdfPath);
                //添加等待写文件操作 for刷新的时候PDF没有生成
                bool flag = true;
                // A file still in use after the close (held by another program) ends the run
                // with false.
                while (flag)
                {
                    if (DocumentHelper.IsFileInUse(pdfPath))
                    {
                        DocumentHelper.CloseFile(pdfPath);
                        if (DocumentHelper.IsFileInUse(pdfPath))
                            return false;
                        continue;
                    }
                    else
                    {
                        // The stale file is removed only once nothing holds it, so CreatePDF
                        // always writes a new file.
                        File.Delete(pdfPath);
                        flag = false;
                        break;
                    }
                }
            }
            return controller.CreatePDF(report, pdfPath);
        }
    }
}

/*
 * Checks an import file against an XSD schema and copies it to the target XML path. The schema's
 * file name and folder are read from the data model, and the folder is resolved under the
 * solution's working directory. ImportHandleProvider returns a new handler on each call.
 */
using DALMELIO.Core.Import;
using DALMELIO.Core.ViewModels;
using System.IO;

namespace DALMELIO.BQItem.Command
{
    public class ImportHandle : IImportHandler
    {
        public bool Check(string filePath, DataModel model, ref string errMsg)
        {
            errMsg = string.Empty;
            string schemaFile = model.GetValue("Schema").ToString();
            string schemaPath = model.GetValue("Schema/@FilePath").ToString();

            // 取XSD完整路径
            schemaFile = Path.Combine(DALMELIO.Core.GEB7ServiceManager.SlnService.CurrentSln.WordDir, schemaPath, schemaFile);

            bool result = DALMELIO.Core.Util.XmlHelper.CheckXmlValidate(filePath, schemaFile, ref errMsg);
            if (!result)
            {
                // This replaces the validator's own error detail with a fixed message, so callers
                // never see why validation failed.
                errMsg = "XSD校验错误，请联系当地计价公司查看。";
            }

            return result;
        }

        public string Import(string filePath, string xmlFilePath, DataModel model)
        {
            // The copy overwrites any existing file, and the method returns the destination path
            // unchanged.
            File.Copy(filePath, xmlFilePath, true);
            return xmlFilePath;
        }
    }

    public class ImportHandleProvider : IImportHandleProvider
    {
        public IImportHandler CreateHandler()
        {
            return new ImportHandle();
        }
    }
}

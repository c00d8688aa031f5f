/*
 * Renders a template with XmlEngineHelper against a data model, parses the result as XML and saves
 * it to dest, creating the destination folder first. RunCompileAndValidate then checks the saved
 * file against an XSD.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DALMELIO.Framework
{
    public class XmlDataInterfaceAtom
    {
        public void RunCompile(string source, string dest, DataInterfaceBase model, System.Type extension = null)
        {
            var folder = Path.GetDirectoryName(dest);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // Loading the output into an XmlDocument makes text that is not well-formed XML throw
            // before anything is written to dest.
            var xml = XmlEngineHelper.RunCompile(source, Encoding.UTF8, model, extension);
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.Save(dest);
        }

        public void RunCompile(string source, string dest, GDataInterface model, System.Type extension = null)
        {
            var folder = Path.GetDirectoryName(dest);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            var xml = XmlEngineHelper.RunCompile(source, Encoding.UTF8, model, extension);
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.Save(dest);
        }

        public void RunCompileAndValidate(string source, string dest, string xsd, GDataInterface model, System.Type extension = null)
        {
            // Validation reads the saved file, so dest has already been written when a schema
            // check fails.
            RunCompile(source, dest, model, extension);
            XmlSchemaHelper.CheckXmlValidate(dest, xsd);
        }
    }
}

/*
 * Factory that builds SecurityHandler objects, either with no arguments or from an XML config
 * node, a data model and a directory string, behind ISecurityHandleProvider.
 */
using System.Xml;
using DALMELIO.Core.Security;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Security.Command
{
    public class SecurityProvider : ISecurityHandleProvider
    {
        public ISecurityHandler CreateHandler()
        {
            return new SecurityHandler();
        }

        public ISecurityHandler CreateHandler(XmlNode config, BaseDataModel model,string dir)
        {
            return new SecurityHandler(config, model, dir);
        }
      
    }
}

/*
 * Factory contract for signing handlers. One overload is configured from an XML node, a data model
 * and a directory; the other takes no arguments.
 */
using System.Xml;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Security
{
    /// <summary>
    /// 签名接口
    /// </summary>
    public interface ISecurityHandleProvider
    {
        ISecurityHandler CreateHandler(XmlNode config,BaseDataModel model,string dir);
        ISecurityHandler CreateHandler();
    }
}

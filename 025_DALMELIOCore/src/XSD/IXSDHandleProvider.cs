/*
 * Factory contract for XSD handlers, with an overload that takes an XSD name and a data model.
 */
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.XSD
{
    /// <summary>
    /// XSD处理接口
    /// </summary>
    public interface IXSDHandleProvider
    {
        IXSDHandler CreateHandler(string xsdName, BaseDataModel model);
        IXSDHandler CreateHandler();
    }
}

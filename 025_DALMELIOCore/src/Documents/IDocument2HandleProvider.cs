/*
 * Factory contract whose single method returns a Documents2 IDocumentProvider.
 */
namespace DALMELIO.Core.Documents
{

    using DALMELIO.Core.Documents2;
    /// <summary>
    /// 文档处理接口
    /// </summary>
    public interface IDocument2HandleProvider
    {
        IDocumentProvider CreateHandler();
    }
}

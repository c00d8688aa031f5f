/*
 * Gives the document host a fresh DocumentHandle, and with it a new Main viewer for the current CA
 * type, on each CreateHandler call.
 */
namespace DALMELIO.Extension.Ixsatia.Command {
    using DALMELIO.Core.Documents;

    /// <summary>
    /// SA200文档接口封装-提供者
    /// </summary>
    public class DocumentHandleProvider : IDocumentHandleProvider {
        /// <summary>
        /// 创建处理器对象
        /// </summary>
        /// <returns></returns>
        public IDocumentHandler CreateHandler() {
            return new DocumentHandle();
        }
    }
}

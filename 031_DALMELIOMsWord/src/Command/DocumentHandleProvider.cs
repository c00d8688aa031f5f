using DALMELIO.Core.Documents;

namespace DALMELIO.MsWord.Command;

/// <summary>
/// Word/WPS 文档接口封装-提供者
/// </summary>
public class DocumentHandleProvider : IDocumentHandleProvider
{
    /// <summary>
    /// Each call gives a new handle with its own viewer and its own Word/WPS application.
    /// </summary>
    public IDocumentHandler CreateHandler()
    {
        return new DocumentHandle();
    }
}

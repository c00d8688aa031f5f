namespace DALMELIO.Core.SyncProtocol
{
    /// <summary>
    /// 同步协议接口
    /// </summary>
    public interface ISyncProtocolHandleProvider
    {
        /// <summary>
        /// 创建处理器
        /// </summary>
        ISyncProtocolHandler CreateHandler();
    }
}

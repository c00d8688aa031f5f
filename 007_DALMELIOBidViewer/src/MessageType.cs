/*
 * Lists the kinds of prompt that the Message dialog can show.
 */
namespace DALMELIO.BidViewer
{
    /// <summary>
    /// 提示信息类型
    /// </summary>
    public enum MessageType
    {
        Success,
        Fail,
        Question,
        Warning,
    }
}

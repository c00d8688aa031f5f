namespace DALMELIO.Framework
{
    /// <summary>
    /// 全局文档管理
    /// </summary>
    public class GDocument
    {
        /// <summary>
        /// 签章原子
        /// </summary>
        public static SignatureAtom Sign { get; set; }
    }
}

namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 解决方案信息
    /// 如果没有特殊的语言或解密平台信息，就按照默认的补充
    /// </summary>
    public class RSlnInfo
    {
        /// <summary>
        /// 招标项目相关配置
        /// </summary>
        public RSlnCfg 招标 { get; set; }
        /// <summary>
        /// 投标项目相关配置
        /// </summary>
        public RSlnCfg 投标 { get; set; }
        /// <summary>
        /// 标书查看项目相关配置
        /// </summary>
        public RSlnCfg 标书查看 { get; set; }
        /// <summary>
        /// 签章平台
        /// </summary>
        public string 签章 { get; set; }
        /// <summary>
        /// 加解密平台
        /// </summary>
        public string 加解密 { get; set; }
    }

    /// <summary>
    /// Deserialized from module json files by Json.NET. Members absent from the file stay null.
    /// </summary>
    public class RSlnCfg
    {
        /// <summary>
        /// 模块模式
        /// </summary>
        public string 模块 { get; set; }
        /// <summary>
        /// 范本模式
        /// </summary>
        public string 范本 { get; set; }
        /// <summary>
        /// 窗口标题
        /// </summary>
        public string 软件标题 { get; set; }
    }
}

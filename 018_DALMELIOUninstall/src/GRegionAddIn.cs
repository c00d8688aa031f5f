namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 一个标段插件上下文
    /// </summary>
    public class GRegionAddIn
    {
        /// <summary>
        /// 专业标识是可以有多个软件安装插件，在安装插件区分不同的方案
        /// </summary>
        public string 专业标识 { get; set; }
        /// <summary>
        /// 地区信息
        /// </summary>
        public RegionInfo 地区信息 { get; set; }
        /// <summary>
        /// 平台配置信息，如果为空就使用默认的平台信息
        /// </summary>
        public RSlnInfo 地区配置 { get; set; }
        /// <summary>
        /// 扩展名
        /// </summary>
        public RExt 扩展名 { get; set; }
        /// <summary>
        /// 是否允许投标人专审答疑
        /// </summary>
        public bool 允许答疑建投标 { get; set; }
    }
}

namespace DALMELIO.Framework
{
    using Unity;

    /// <summary>
    /// 负责扩展页面提供具体功能
    /// </summary>
    public abstract class IRegionModule : IModule
    {
        /// <summary>
        /// 模块版本
        /// </summary>
        public abstract string Version { get; }

        /// <summary>
        /// 初始化界面布局
        /// </summary>
        public abstract void OnInitialized(IContainerProvider containerProvider);

        /// <summary>
        /// 所在区域
        /// </summary>
        public GRegion Region { get; set; }
    }
}

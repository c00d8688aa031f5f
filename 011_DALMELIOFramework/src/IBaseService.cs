/*
 * Base for services that exposes the shared services held by ServiceManager and offers two empty
 * virtual hooks, one for registering types and one for container initialization, for subclasses to
 * override.
 */
namespace DALMELIO.Framework
{
    /// <summary>
    /// 服务基类
    /// </summary>
    public abstract class IBaseService
    {
        /// <summary>
        /// These read ServiceManager on every access instead of caching, so a service replaced
        /// there is seen at once.
        /// </summary>
        public SlnService SlnService => ServiceManager.SlnService;
        public WorkBenchService WorkBenchService => ServiceManager.WorkBenchService;
        public ILoggerFacade LoggerFacade => ServiceManager.LoggerFacade;
        /// <summary>
        /// 在这里注册类型到容器中
        /// </summary>
        /// <param name="containerRegistry"></param>
        public virtual void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }

        /// <summary>
        /// 在这里对类型容器进行初始化
        /// </summary>
        /// <param name="containerProvider"></param>
        public virtual void OnInitialized(IContainerProvider containerProvider)
        {

        }

    }
}

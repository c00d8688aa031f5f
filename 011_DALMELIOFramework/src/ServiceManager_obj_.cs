/*
 * Resolves framework services from the shared service locator, and region RPC services through the
 * crypto process host.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Unity;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region API
        /// <summary>
        /// Delegates to the current CommonServiceLocator, which must be configured before this is
        /// called.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();
        }
        /// <summary>
        /// 获取RPC类型（本程序不支持处理）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="plugindll"></param>
        /// <returns></returns>
        public static T GetRPCService<T>(string plugindll) where T : IRegionService
        {
            // Creates a client for the given plugin dll through the crypto host, so ProcessLinker
            // must already exist.
            return ProcessLinker.Security.NewClient<T>(plugindll);
        }
        #endregion
    }
}

using System;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Deserialized from the update service. vers names the install folder checked for existence,
    /// and name keys the pending dictionary.
    /// </summary>
    public class UpdatePackage
    {
        public string guid { get; set; }
        /// <summary>
        /// 包文件名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string vers { get; set; }
        /// <summary>
        /// 当前包需要升级框架的版本
        /// </summary>
        public string appvers { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string note { get; set; }
        /// <summary>
        /// 文件的MD5
        /// </summary>
        public string md5 { get; set; }
        /// <summary>
        /// 是否是强制升级
        /// </summary>
        public bool must { get; set; }
        public UpdatePackage()
        {
        }
    }
    /// <summary>
    /// Server notification; AutoUpdater reads only msg.
    /// </summary>
    public class Tasker
    {
        public DateTime end { get; set; }
        public string msg { get; set; }

        public Tasker()
        {
        }
    }
}

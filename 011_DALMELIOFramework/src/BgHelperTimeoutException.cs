using System;
using System.Windows.Threading;


namespace DALMELIO.Framework
{
    #region 异常

    /// <summary> 超时异常 </summary>
    public class BgHelperTimeoutException : Exception
    {
        /// <summary> 构造函数 </summary>
        /// <param name="message">异常信息</param>
        public BgHelperTimeoutException(string message) : base(message) { }
    }
    #endregion
}

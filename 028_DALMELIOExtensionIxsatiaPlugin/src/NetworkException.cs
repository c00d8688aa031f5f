using System;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// 网络异常: the machine reports no network connection.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {
        }
    }
}

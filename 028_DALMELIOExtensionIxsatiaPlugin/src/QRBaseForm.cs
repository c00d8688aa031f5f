using System;
using System.Windows.Forms;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    /// <summary>
    /// 带异常出错信息的Form基类
    /// </summary>
    public class QRBaseForm : Form
    {
        /// <summary>
        /// 最后一次异常
        /// </summary>
        public Exception LastException { get; protected set; }

    }
}

using System.Collections.ObjectModel;

namespace DALMELIO.Datas
{
    public class 数字信封信息
    {
        /// <summary>
        /// 采用数字信封技术协议：PKCS7
        /// </summary>
        public string 数字信封 { get; set; }
        /// <summary>
        /// Initialized inline so callers can add items without a null check; a setter can still
        /// replace it or assign null.
        /// </summary>
        public ObservableCollection<数字信封项> 数字签名信息集合 { get; set; } = new ObservableCollection<数字信封项>();
    }

    /// <summary>
    /// One recipient entry in a digital envelope; all values, including the encryption time, are
    /// kept as unparsed strings.
    /// </summary>
    public class 数字信封项
    {
        /// <summary>
        /// 加密时采用的加密算法（国密/SHA1/MD5）
        /// </summary>
        public string 加密方式 { get; set; }
        /// <summary>
        /// CA证书制作厂商
        /// </summary>
        public string 加密证书厂家 { get; set; }
        /// <summary>
        /// 加密所用证书的序列号
        /// </summary>
        public string 加密证书序列号 { get; set; }
        /// <summary>
        /// 加密证书的公钥，Base64编码
        /// </summary>
        public string 加密公钥 { get; set; }
        /// <summary>
        /// 使用第几地址的证书加密
        /// </summary>
        public string 信封标识 { get; set; }
        /// <summary>
        /// 加密时间
        /// </summary>
        public string 加密时间 { get; set; }
    }
}

namespace DALMELIO.Datas
{
    /// <summary>
    /// Signature details for one file; the algorithm, certificate serial, public key, signature
    /// value and time are all kept as strings and are not validated here.
    /// </summary>
    public class 数字签名信息
    {
        /// <summary>
        /// 文件校验信息生成用的算法，应该为国家密码管理局颁布的商用密码算法的字符标记，如：SHA1，SHA256，MD5，SM3
        /// </summary>
        public string 签名方式 { get; set; }
        /// <summary>
        /// CA厂家，即证书颁发机构，如CFCA，BJCA，GDCA，SHECA，DWCA等
        /// </summary>
        public string 签名证书厂家 { get; set; }
        /// <summary>
        /// 签名所用证书的序列号
        /// </summary>
        public string 签名证书序列号 { get; set; }
        /// <summary>
        /// 签名证书的公钥，Base64编码
        /// </summary>
        public string 签名公钥 { get; set; }
        /// <summary>
        /// BASE64编码，是文件内容签名后的内容
        /// </summary>
        public string 数字签名 { get; set; }
        /// <summary>
        /// 使用第几地址的CA签名
        /// </summary>
        public string 签名标识 { get; set; }
        /// <summary>
        /// 签名时间
        /// </summary>
        public string 签名时间 { get; set; }
    }
}

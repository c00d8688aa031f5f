/*
 * Five string properties on a by-reference remotable object whose cross-domain proxies never
 * expire.
 */
namespace DALMELIO.Framework
{
    public class RExt : MarshalByRefObjectWithoutTimeOut
    {
        public string 招标文件 { get; set; }
        public string 投标文件 { get; set; }
        public string 答疑文件 { get; set; }
        public string 控制价文件 { get; set; }
        public string 未加密投标文件 { get; set; }
    }
}

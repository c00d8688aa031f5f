/*
 * Static, writable strings for the product name and the wizard's title and completion text.
 */
namespace DALMELIO.WixBA
{
    public static class InstallConfig
    {
        public static string SoftName = "DALMELIO.8";
        public static string SoftTitle = "GEB7正式版 安装向导"; 
        public static string InstallFinished = "GEB7安装完成";

    }
}

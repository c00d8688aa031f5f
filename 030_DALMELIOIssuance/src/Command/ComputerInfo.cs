/*
 * Gathers a hardware and network fingerprint of the local Windows machine into public string
 * fields, mostly through WMI classes read with System.Management, plus one HTTP request for the
 * outward-facing IP. The constructor calls every private getter once, in a fixed order, and stores
 * each result, so the fields are filled only at construction and never refreshed. Each getter
 * catches any exception and returns a marker string instead of throwing, so construction itself
 * does not fail on a missing WMI class or a network error. Multi-part values are joined with the
 * "、" separator.
 */
using System;
using System.Text;
using System.Management;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 获取计算机硬件信息
    /// </summary>
    internal class ComputerInfo
    {
        /// <summary>
        /// CPU序列号
        /// </summary>
        public string CPUInfo;

        /// <summary>
        /// Mac地址
        /// </summary>
        public string MacAddressInfo;

        /// <summary>
        /// 硬盘序列号
        /// </summary>
        public string DiskIDInfo;

        /// <summary>
        /// IP地址
        /// </summary>
        public string IpAddressInfo;

        /// <summary>
        /// 主板
        /// </summary>
        public string BaseBoardInfo;

        /// <summary>
        /// BIOS
        /// </summary>
        public string BIOSInfo;

        /// <summary>
        /// 系统信息
        /// </summary>
        public string SystemInfo;

        /// <summary>
        /// 内存序列号
        /// </summary>
        public string MemorySerialNumber;

        /// <summary>
        /// Backing field for Instance(); stays null until the first Instance() call.
        /// </summary>
        static ComputerInfo _instance;
        /// <summary>
        /// 单例模式
        /// </summary>
        /// <returns>对象实例</returns>
        internal static ComputerInfo Instance()
        {
            // Lazy creation: the first call pays for all WMI queries and the web request, and
            // every later call returns the same object with the values captured at that time.
            if (_instance == null)
            {
                _instance = new ComputerInfo();
            }
            return _instance;
        }

        /// <summary>
        /// Internal rather than private, so code in the same assembly can build a fresh object and
        /// re-run every query instead of using the cached one.
        /// </summary>
        internal ComputerInfo()
        {
            //获取CPU序列号
            CPUInfo = GetCPUInfo();
            // 获取Mac地址信息
            MacAddressInfo = GetMacAddressInfo();
            //获取硬盘ID
            DiskIDInfo = GetDiskIDInfo();
            // 获取IP地址信息
            IpAddressInfo = GetIpAddressInfo() + "、" + GetLANIpAddressInfo();
            // 获取主板信息
            BaseBoardInfo = GetBaseBoardInfo();
            // 获取BIOS信息
            BIOSInfo = GetBIOSInfo();
            // 获取系统信息
            SystemInfo = GetSystemInfo();
            //获取内存序列号
            MemorySerialNumber = GetMemorySerialNumber();
        }

        /// <summary>
        /// CPU序列号、厂商
        /// </summary>
        /// <returns>CPU序列号、厂商(范例：AMD Phenom(tm) II P960 Quad-Core Processor(BFEBFBFF00100F42、AuthenticAMD)</returns>
        private string GetCPUInfo()
        {
            try
            {
                string cpuInfo = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();
                // Each pass overwrites cpuInfo, so on a machine with several processors only the
                // last instance is kept; with no instances the result is "".
                foreach (ManagementObject mo in moc1)
                {
                    // A null property Value makes ToString throw, which the catch turns into
                    // "unknow" for the whole CPU string.
                    cpuInfo = mo.Properties["Name"].Value.ToString() +
                                  "、" +
                                  mo.Properties["ProcessorId"].Value.ToString() +
                                  "、" +
                                  mo.Properties["Manufacturer"].Value.ToString(); ;
                }
                return cpuInfo;
            }
            catch
            {
                return "unknow";
            }
        }


        /// <summary>
        /// 获取Mac地址信息
        /// </summary>
        /// <returns>Mac地址</returns>
        private string GetMacAddressInfo()
        {
            try
            {
                string MacAddressInfo = "";
                ManagementClass mc_MacAddress = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc2 = mc_MacAddress.GetInstances();
                // Only adapters with IPEnabled true contribute; two such adapters give
                // "MAC1、MAC2", and the separator is added only before the second and later
                // entries.
                foreach (ManagementObject mo in moc2)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        if (MacAddressInfo != "")
                        {
                            MacAddressInfo += "、";
                        }
                        MacAddressInfo += mo["MacAddress"].ToString();
                    }
                }
                return MacAddressInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        private string GetLANIpAddressInfo()
        {

            try
            {
                string LANIpAddressInfo = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();
                foreach (ManagementObject mo in moc1)
                {
                    // Takes the first element of the first IP-enabled adapter's IpAddress array
                    // and stops, so later adapters and extra addresses are ignored.
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        LANIpAddressInfo = ((Array)(mo.Properties["IpAddress"].Value)).GetValue(0).ToString();
                        break;
                    }
                }
                return LANIpAddressInfo;

            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// 获取IP地址信息
        /// </summary>
        /// <returns>机器的IP地址</returns>
        private string GetIpAddressInfo()
        {
            try
            {
                System.Net.WebRequest webClient = System.Net.WebRequest.Create("http://ip.qq.com/");
                // Timeout is in milliseconds, so the request waits up to 10 seconds, delaying the
                // constructor by the same amount when the host does not answer.
                webClient.Timeout = 10000;
                System.IO.Stream s = webClient.GetResponse().GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(s, System.Text.Encoding.Default);
                string all = sr.ReadToEnd(); //读取网站的数据

                string IpAddressInfo = "";
                Regex objReg = new Regex("((25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]\\d|\\d)\\.){3}(25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]\\d|[1-9])",
                    RegexOptions.None);
                // Groups[0] is the whole match; when the page contains no address, Value is ""
                // rather than an exception.
                IpAddressInfo = objReg.Match(all).Groups[0].Value;
                s.Close();
                sr.Close();

                return IpAddressInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// Divides by 1024 three times and formats with two decimals, e.g. 500107862016 gives
        /// 465.76GB.
        /// </summary>
        private string BitToGB(double Bit)
        {
            double GB = Bit;
            GB = GB / 1024;
            GB = GB / 1024;
            GB = GB / 1024;
            return GB.ToString("#0.00") + "GB";
        }

        private string GetHardDiskSerialNumber()
        {
            try
            {
                // Reads only the first Win32_PhysicalMedia row and returns null when there are
                // none; failures return "" rather than "unknow".
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                string result = null;
                foreach (ManagementObject obj in searcher.Get())
                {
                    // This serial is not tied to the Win32_DiskDrive entry being described in
                    // GetDiskIDInfo; it is whichever physical media row comes first.
                    result = obj["SerialNumber"].ToString().Trim();
                    break;
                }
                return result;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取硬盘序列号
        /// </summary>
        /// <returns>硬盘序列号</returns>
        private string GetDiskIDInfo()
        {
            try
            {
                string DiskIDInfo1 = "";
                string harddiskinfo = "";
                ManagementClass cimobject2 = new ManagementClass("Win32_DiskDrive");

                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                // The break after the first drive means only one disk is described, as
                // "Model、Serial、Size".
                foreach (ManagementObject mo in moc2)
                {
                    DiskIDInfo1 = mo.Properties["Model"].Value.ToString() +
                                      "、" +
                                      GetHardDiskSerialNumber() +
                                      "、" +
                                      BitToGB(Convert.ToDouble(mo.Properties["Size"].Value.ToString()));
                    break;
                }

                // Appends every logical drive root with no separator, e.g. "C:\D:\", which ends up
                // in parentheses after the disk description.
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    harddiskinfo += drive.Name;
                }
                return DiskIDInfo1 + "(" + harddiskinfo + ")";
            }
            catch
            {
                return "unknow";
            }

        }

        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns>主板信息</returns>
        private string GetBaseBoardInfo()
        {
            try
            {
                string baseboard = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_BaseBoard");

                ManagementObjectCollection moc1 = cimobject1.GetInstances();

                // As with the CPU, each pass overwrites the string, so only the last board
                // instance is returned.
                foreach (ManagementObject mo in moc1)
                {
                    baseboard = mo.Properties["Product"].Value.ToString() +
                                  "、" +
                                  mo.Properties["Manufacturer"].Value.ToString();
                }
                return baseboard;
            }
            catch
            {
                return "unknow";
            }
        }

        /// <summary>
        /// 获取BIOS信息
        /// </summary>
        /// <returns>BIOS信息</returns>
        private string GetBIOSInfo()
        {
            try
            {
                string bios = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_BIOS");

                ManagementObjectCollection moc1 = cimobject1.GetInstances();

                // Caption and Manufacturer of the last Win32_BIOS instance; a null in either gives
                // "unknow".
                foreach (ManagementObject mo in moc1)
                {
                    bios = mo.Properties["Caption"].Value.ToString() +
                                  "、" +
                                  mo.Properties["Manufacturer"].Value.ToString();
                }
                return bios;
            }
            catch
            {
                return "unknow";
            }
        }


        /// <summary>
        /// 获取操作系统信息
        /// </summary>
        /// <returns>操作系统信息</returns>
        private string GetSystemInfo()
        {
            try
            {
                string systemInfo = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_OperatingSystem");

                ManagementObjectCollection moc1 = cimobject1.GetInstances();

                foreach (ManagementObject mo in moc1)
                {
                    // Joins the OS caption, build number and serial number of the last
                    // Win32_OperatingSystem instance.
                    systemInfo = mo.Properties["Caption"].Value.ToString() +
                                  "、" +
                                  mo.Properties["BuildNumber"].Value.ToString() + 
                                  "、" +
                                  mo.Properties["SerialNumber"].Value.ToString();
                }
                return systemInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        private string GetMemorySerialNumber()
        {
            try
            {
                string MemorySerialNumber = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_PhysicalMemory");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();
                foreach (ManagementObject mo in moc1)
                {
                    // Only the last memory module's serial survives the loop; with no modules the
                    // result is "".
                    MemorySerialNumber = mo.Properties["SerialNumber"].Value.ToString();
                }
                return MemorySerialNumber;
            }
            catch
            {
                return "unknow";
            }
        }

    }
}

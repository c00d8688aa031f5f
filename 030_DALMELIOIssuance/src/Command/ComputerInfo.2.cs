/*
 * Builds a text description of the local Windows machine's hardware and network from WMI queries,
 * using one private query method per component and storing each result in a string field. The
 * constructor runs every query once, in a fixed order, and the static Instance method keeps the
 * first object it builds so that later callers reuse those values without querying again. Most
 * query methods catch any exception and return "unknow", so a missing WMI class or a null property
 * yields that marker instead of an error. The disk query differs: it shows a failure message and
 * returns null when the model or serial cannot be read. Values with several parts are joined with
 * "、".
 */
using DALMELIO.Core.Controls.MessageBox;
using System;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// Every public field is assigned once in the constructor and never refreshed, so the values
    /// describe the machine as it was when the object was built.
    /// </summary>
    internal class ComputerInfo
    {
        // CPU序列号
        public string CPUInfo;
        // 网卡MAC地址
        public string MacAddressInfo;
        // 硬盘ID
        public string DiskIDInfo;
        // IP地址
        public string IpAddressInfo;
        // 主板信息
        public string BaseBoardInfo;
        // BIOS信息
        public string BIOSInfo;
        // 系统信息
        public string SystemInfo;
        // 内存条序列号
        public string MemorySerialNumber;

        /// <summary>
        /// Holds the object built by the first Instance call.
        /// </summary>
        private static ComputerInfo _instance;

        internal static ComputerInfo Instance()
        {
            // Only the first call constructs an object; later calls return the cached one even if
            // adapters, disks or the public address have changed since.
            if (_instance == null)
            {
                _instance = new ComputerInfo();
            }
            return _instance;
        }

        /// <summary>
        /// The queries run one after another and block, and the public address lookup alone can
        /// wait up to ten seconds before giving up.
        /// </summary>
        internal ComputerInfo()
        {
            CPUInfo = GetCPUInfo();
            MacAddressInfo = GetMacAddressInfo();
            DiskIDInfo = GetDiskIDInfo();
            IpAddressInfo = GetIpAddressInfo() + "、" + GetLANIpAddressInfo();
            BaseBoardInfo = GetBaseBoardInfo();
            BIOSInfo = GetBIOSInfo();
            SystemInfo = GetSystemInfo();
            MemorySerialNumber = GetMemorySerialNumber();
        }

        // 获取CPU序列号
        private string GetCPUInfo()
        {
            try
            {
                string cpuInfo = "";//cpu序列号
                ManagementClass managementClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                // Each pass replaces cpuInfo rather than appending to it, so on a machine with
                // several processor instances only the last one is kept.
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // If any of the three properties is null, ToString throws, and the catch below
                    // turns the whole result into "unknow".
                    cpuInfo = managementObject.Properties["Name"].Value.ToString() + "、" + managementObject.Properties["ProcessorId"].Value.ToString() + "、" + managementObject.Properties["Manufacturer"].Value.ToString();
                }
                return cpuInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取网卡MAC
        private string GetMacAddressInfo()
        {
            try
            {
                string MacAddress = "";//网卡物理地址
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {

                    // Only adapters with IP enabled are included. A null IPEnabled makes the cast
                    // throw, which discards the entire list in favour of "unknow".
                    if ((bool)managementObject["IPEnabled"])
                    {
                        // The separator is added only before the second and later entries, so one
                        // adapter gives a bare MAC and no enabled adapter gives "".
                        if (MacAddress != "")
                        {
                            MacAddress += "、";
                        }

                        MacAddress += managementObject["MacAddress"].ToString();
                    }
                }
                return MacAddress;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取局域网IP地址
        private string GetLANIpAddressInfo()
        {
            try
            {
                string AddressIP = "";//IP地址
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    if ((bool)managementObject["IPEnabled"])
                    {
                        // Takes element 0 of the first enabled adapter's address array and stops
                        // there, so other adapters and further addresses on that adapter are
                        // ignored.
                        AddressIP = ((System.Array)managementObject.Properties["IpAddress"].Value).GetValue(0).ToString();
                        break;
                    }
                }
                return AddressIP;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取IP地址
        private string GetIpAddressInfo()
        {
            try
            {
                System.Net.WebRequest webRequest;
                webRequest = WebRequest.Create("http://ip.qq.com/");
                // The timeout is in milliseconds, so this is a ten-second limit for the remote
                // request.
                webRequest.Timeout = 10000;
                Stream stream = webRequest.GetResponse().GetResponseStream();
                StreamReader sr = new StreamReader(stream, System.Text.Encoding.Default);
                string all = sr.ReadToEnd(); //读取网站的数据
                // The pattern matches a dotted four-part number with each part up to 255. It is
                // not anchored, so it can match anywhere in the page body.
                Regex reg = new Regex(@"((25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]\d|[1-9])", RegexOptions.None);
                // Only the first match in the page is used. If nothing matches, Groups[0].Value is
                // an empty string, so the method returns "" rather than "unknow".
                string mip = reg.Match(all).Groups[0].Value;
                stream.Close();
                sr.Close();
                return mip;
            }
            catch
            {
                return "unknow";
            }
        }

        // Bit字节转换为GB字节方法
        private string BitToGB(double Bit)
        {
            // Divides by 1024 three times. For example, 500107862016 becomes about 465.76 and the
            // method returns "465.76GB". The "#0.00" format keeps at least one integer digit and
            // two decimals, so 0.5 gives "0.50GB".
            double param = Bit;
            param /= 1024d;
            param /= 1024d;
            param /= 1024d;
            return param.ToString("#0.00") + "GB";
        }

        // 获取硬盘SerialNumber
        private string GetHardDiskSerialNumber()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                string serialNumber = null;

                // A disk with no InterfaceType gives null here, which is not "USB", so that disk
                // is not skipped.
                foreach (ManagementObject hdd in searcher.Get())
                {
                    // 排除 USB 硬盘等非固定硬盘（通过 InterfaceType 判断）
                    var interfaceType = hdd["InterfaceType"]?.ToString().Trim();
                    if (interfaceType == "USB")
                        continue;

                    serialNumber = hdd["SerialNumber"]?.ToString().Trim();
                    // The search stops at the first non-USB disk with a non-empty serial.
                    // Otherwise it keeps scanning, and serialNumber is left null or empty.
                    if (!string.IsNullOrEmpty(serialNumber))
                        break;
                }

                // The fallback takes the first Win32_PhysicalMedia instance. A null SerialNumber
                // there throws, and the catch turns it into "".
                if (string.IsNullOrEmpty(serialNumber))
                {
                    // 如果没找到，尝试备用方式
                    ManagementClass mc = new ManagementClass("Win32_PhysicalMedia");
                    foreach (ManagementBaseObject managementObject in mc.GetInstances())
                    {
                        serialNumber = managementObject.Properties["SerialNumber"].Value.ToString();
                        break; // 取第一个硬盘序列号
                    }
                }

                return serialNumber;
            }
            catch
            {
                // Returns "" rather than "unknow", which GetDiskIDInfo treats as a missing serial
                // and reports to the user.
                return "";
            }
        }

        // 获取硬盘ID
        private string GetDiskIDInfo()
        {
            try
            {
                string HardDiskID = "";//硬盘ID
                string DriveHardDisk = "";//驱动所在硬盘
                string HardDiskModel = "";//硬盘类型
                string HardDiskSerialNumber = "";//硬盘序列号
                string HardDiskSize = "";//硬盘大小
                ManagementClass managementClass = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // 排除 USB 硬盘等非固定硬盘（通过 InterfaceType 判断）
                    var interfaceType = managementObject["InterfaceType"]?.ToString().Trim();
                    if (interfaceType == "USB")
                        continue;

                    HardDiskModel = managementObject.Properties["Model"].Value.ToString();
                    // The serial comes from a separate query over all drives, not from the
                    // managementObject being read in this loop.
                    HardDiskSerialNumber = GetHardDiskSerialNumber();
                    // Size is converted from its string form, so a null Size throws here and the
                    // whole result becomes "unknow".
                    HardDiskSize = BitToGB(Convert.ToDouble(managementObject.Properties["Size"].Value.ToString()));
                    // Only the first non-USB disk supplies a model and size; later disks are never
                    // examined.
                    break;
                }
                // These checks show a failure message and return null, so DiskIDInfo can be null
                // and callers must handle that as well as "unknow".
                if (string.IsNullOrEmpty(HardDiskModel))
                {
                    MessageInfo.ShowFailInfo("无法获取硬盘信息[Model]，请换台电脑重新生成！");
                    return null;
                }
                if (string.IsNullOrEmpty(HardDiskSerialNumber))
                {
                    MessageInfo.ShowFailInfo("无法获取硬盘信息[SerialNumber]，请换台电脑重新生成！");
                    return null;
                }
                if (string.IsNullOrEmpty(HardDiskSize))
                {
                    MessageInfo.ShowFailInfo("无法获取硬盘信息[Size]，请换台电脑重新生成！");
                    return null;
                }
                HardDiskID = HardDiskModel + "、" + HardDiskSerialNumber + "、" + HardDiskSize;
                // Drive names are appended with no separator. For example, drives C and D give
                // "C:\D:\", so the full result looks like "Model、Serial、465.76GB(C:\D:\)".
                System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                for (int i = 0; i < drives.Length; i++)
                {
                    DriveHardDisk += drives[i].Name;
                }
                return HardDiskID + "(" + DriveHardDisk + ")";
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取主板信息
        private string GetBaseBoardInfo()
        {
            try
            {
                string BaseBoardInfo = "";//主板信息
                ManagementClass managementClass = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // As with the processor query, each board instance overwrites the previous
                    // one, so only the last product and manufacturer remain.
                    BaseBoardInfo = managementObject.Properties["Product"].Value.ToString() + "、" + managementObject.Properties["Manufacturer"].Value.ToString();
                }
                return BaseBoardInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取BIOS信息
        private string GetBIOSInfo()
        {
            try
            {
                string DiskIDInfo = "";//BIOS信息
                ManagementClass managementClass = new ManagementClass("Win32_BIOS");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // The local variable holds BIOS caption and manufacturer despite its name, and
                    // the last instance wins.
                    DiskIDInfo = managementObject.Properties["Caption"].Value.ToString() + "、" + managementObject.Properties["Manufacturer"].Value.ToString();
                }
                return DiskIDInfo;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取系统信息
        private string GetSystemInfo()
        {
            try
            {
                string info = "";//系统信息
                ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // Joins the OS caption, build number and serial. A null in any of the three
                    // turns the result into "unknow".
                    info = managementObject.Properties["Caption"].Value.ToString() + "、" + managementObject.Properties["BuildNumber"].Value.ToString() + "、" + managementObject.Properties["SerialNumber"].Value.ToString();
                }
                return info;
            }
            catch
            {
                return "unknow";
            }
        }

        // 获取内存条序列号
        private string GetMemorySerialNumber()
        {
            try
            {
                string info = "";//内存条序列号
                ManagementClass managementClass = new ManagementClass("Win32_PhysicalMemory");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // Each memory module replaces the previous value, so with several modules only
                    // the last module's serial is returned, and no module at all gives "".
                    info = managementObject.Properties["SerialNumber"].Value.ToString();
                }
                return info;
            }
            catch
            {
                return "unknow";
            }
        }
    }
}

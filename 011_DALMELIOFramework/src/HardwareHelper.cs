/*
 * Collects hardware and operating-system identifiers on Windows, mostly by querying WMI classes
 * through System.Management, and for disks by running the bundled smartctl tool and parsing its
 * JSON into the gdisk, device and scanresult types. Each reader catches its own exceptions, logs
 * them through ServiceManager, and passes its raw string or list to one of the FormatEmpty
 * overloads. Those overloads return the value unchanged when it has content. Otherwise they follow
 * the instance's FormatUnknownSort setting and return an empty string, return a fixed placeholder,
 * or throw with the reader's message. Most list readers deduplicate and sort, so repeated calls on
 * one machine give the same order, and their Str forms join at most three entries. Disk readers
 * try smartctl first and fall back to WMI only when it yields no usable disk.
 */
using Hprose.Common;
using Hprose.RPC;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Data;
using static System.Linq.Enumerable;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 硬件机器码集合
    /// </summary>
    public class HardwareAtom
    {
        /// <summary>
        /// 生产厂家
        /// </summary>
        /// <returns></returns>
        public string CPUCompany()
        {
            string str = "";

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                // Only the first Win32_Processor instance is read, because the break ends the
                // loop, so on a multi-processor machine the others are ignored. If the property
                // value is null, ToString throws, the catch logs it and str stays empty, which
                // sends the call into FormatEmpty's fallback.
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["Manufacturer"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取CPU信息[Manufacturer]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 名称
        /// </summary>
        /// <returns></returns>
        public string CPUCaption()
        {
            string str = "";

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["Name"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取CPU信息[Name]，请换台电脑重新生成！");
        }

        [Obsolete("请改用 CPU_ProcessorId，这个名字太误导了，获取的不是序列号")]
        public string CPUSerial()
        {
            // Forwards unchanged, so the result and the empty-value handling are exactly those of
            // CPU_ProcessorId.
            return CPU_ProcessorId();
        }

        /// <summary>
        /// 处理器 ID
        /// </summary>
        /// <returns></returns>
        public string CPU_ProcessorId()
        {
            string str = "";

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取CPU信息[ProcessorId]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 厂商
        /// </summary>
        /// <returns></returns>
        public string BoardCompany()
        {
            string str = "";

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // Unlike the CPU readers, the board values are trimmed, so a field made only
                    // of padding counts as empty in FormatEmpty.
                    str = mo.Properties["Manufacturer"].Value.ToString().Trim();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取主板信息[Manufacturer]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 主板型号
        /// </summary>
        /// <returns></returns>
        public string BoardProduct()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["Product"].Value.ToString().Trim();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取主板信息[Product]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 主板序列号
        /// </summary>
        /// <returns></returns>
        public string BoardID()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["SerialNumber"].Value.ToString().Trim();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取主板信息[SerialNumber]，请换台电脑重新生成！");
        }

        public string BoardCaption()
        {
            // The format always inserts a space, and FormatEmpty trims it away. In EmptyString
            // mode, two empty parts give " ", which is treated as empty. In MessageString mode,
            // the result is the placeholder twice, which counts as content. In Exception mode,
            // BoardCompany throws before BoardProduct runs.
            string str = string.Format("{0} {1}", BoardCompany(), BoardProduct());
            return FormatEmpty(str, "无法获取主板信息，请换台电脑重新生成！");
        }

        /// <summary>
        /// BIOS 信息
        /// </summary>
        /// <returns></returns>
        public string BIOS()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_BIOS");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // The three parts are joined before assignment, so if any one property is null
                    // the ToString throws and str stays empty; a partial BIOS string is never
                    // returned.
                    str = mo.Properties["Manufacturer"].Value.ToString().Trim() + " " + mo.Properties["SMBIOSBIOSVersion"].Value.ToString().Trim() + " " + mo.Properties["Caption"].Value.ToString().Trim();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取BIOS信息，请换台电脑重新生成！");
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <returns></returns>
        public List<string> MemoryCaption()
        {
            List<string> result = new List<string>();

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_PhysicalMemory");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // One entry per memory module, e.g. slot, maker and part number separated by
                    // spaces; identical modules collapse into a single entry through the Contains
                    // check.
                    string str = string.Format("{0} {1} {2}", mo.Properties["DeviceLocator"].Value.ToString(), mo.Properties["Manufacturer"].Value.ToString(), mo.Properties["PartNumber"].Value.ToString());
                    if (!result.Contains(str)) result.Add(str);
                }
                // Sorting makes the order independent of WMI enumeration order, so
                // MemoryCaptionStr gives the same text on each call.
                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <returns></returns>
        public string MemoryCaptionStr()
        {
            var list = MemoryCaption();
            return FormatEmpty(list, "无法获取内存信息[Caption]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 序列号
        /// </summary>
        /// <returns></returns>
        public List<string> MemorySerial()
        {
            List<string> result = new List<string>();

            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_PhysicalMemory");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // Modules reporting the same serial appear once; a null serial throws and the
                    // catch ends the whole scan, leaving the entries gathered so far.
                    string c = mo.Properties["SerialNumber"].Value.ToString();
                    if (!result.Contains(c)) result.Add(c);

                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// 序列号
        /// </summary>
        /// <returns></returns>
        public string MemorySerialStr()
        {
            var list = MemorySerial();
            return FormatEmpty(list, "无法获取内存信息[SerialNumber]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 大小
        /// </summary>
        /// <returns></returns>
        public string MemorySize()
        {
            string str = "";
            try
            {
                // The enumerator is taken directly inside a using block so it is disposed, and
                // only the first Win32_ComputerSystem instance is read.
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = new ManagementClass("Win32_ComputerSystem").GetInstances().GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        // TotalPhysicalMemory is the installed memory in bytes, returned here as
                        // its decimal string.
                        str = enumerator.Current["TotalPhysicalMemory"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取内存信息[TotalPhysicalMemory]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 硬盘名称(列表)
        /// </summary>
        /// <returns></returns>
        public List<string> DiskNameList()
        {
            var disks = ReadDisksBySmart();
            // When smartctl gives no usable disk, the WMI reader supplies the list instead.
            if (disks.Count == 0) return ReadDiskNameWithWmic();

            // The smartctl list keeps scan order and is not sorted, unlike the WMI fallback.
            return disks.Select(p => p.model_name).ToList();
        }
        public string DiskName()
        {
            var disks = ReadDisksBySmart();
            // With both sources empty, FirstOrDefault returns null; this method applies no
            // FormatEmpty handling.
            if (disks.Count == 0) return ReadDiskNameWithWmic().FirstOrDefault();

            // The list is known to be non-empty here, so FirstOrDefault yields the first scanned
            // disk.
            return disks.FirstOrDefault().model_name;
        }
        private List<string> ReadDiskNameWithWmic()
        {
            string str = "";
            List<string> result = new List<string>();
            try
            {
                // Each Model is trimmed and deduplicated. There is no per-disk try here, unlike
                // ReadDiskIDWithWmic, so one null Model ends the read and the entries gathered so
                // far are returned unsorted.
                foreach (ManagementObject mo in new ManagementClass("Win32_DiskDrive").GetInstances())
                {
                    str = mo.Properties["Model"].Value.ToString().Trim();
                    if (!result.Contains(str)) result.Add(str);
                }

                // Win32_PhysicalMedia is queried only when Win32_DiskDrive produced nothing.
                if (result.Count == 0)
                {
                    foreach (ManagementObject mo in new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia").Get())
                    {
                        str = mo["Model"].ToString().Trim();
                        if (!result.Contains(str)) result.Add(str);
                    }
                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }
        /// <summary>
        /// 硬盘名称
        /// </summary>
        /// <returns></returns>
        public string DiskNameStr()
        {
            var list = DiskNameList();
            return FormatEmpty(list, "无法获取硬盘信息[DiskName]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 硬盘序列号
        /// </summary>
        /// <returns></returns>
        public List<string> DiskID()
        {
            var disks = ReadDisksBySmart();
            if (disks.Count == 0) return ReadDiskIDWithWmic();

            return disks.Select(p => p.serial_number).ToList();
        }

        private List<string> ReadDiskIDWithWmic()
        {
            string str = "";
            List<string> result = new List<string>();
            try
            {
                foreach (ManagementObject mo in new ManagementClass("Win32_DiskDrive").GetInstances())
                {
                    // The per-disk try skips a drive whose SerialNumber is null or unreadable
                    // while the remaining drives are still read.
                    try
                    {
                        str = mo.Properties["SerialNumber"].Value.ToString().Trim();
                        if (!result.Contains(str)) result.Add(str);
                    }
                    catch
                    {

                    }
                }

                if (result.Count == 0)
                {
                    // This second source is used only when no drive serial was found above, with
                    // the same per-entry skipping.
                    foreach (ManagementObject mo in new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia").Get())
                    {
                        try
                        {
                            str = mo["SerialNumber"].ToString().Trim();
                            if (!result.Contains(str)) result.Add(str);
                        }
                        catch
                        {

                        }
                    }
                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            // The final list is logged as JSON whether it came out full, partial or empty.
            ServiceManager.LogDebug($"ReadDiskIDWithWmic:{JsonHelper.SerializeObject(result)}");
            return result;
        }

        /// <summary>
        /// 硬盘序列号
        /// </summary>
        /// <returns></returns>
        public string DiskIDStr()
        {
            var list = DiskID();
            return FormatEmpty(list, "无法获取硬盘信息[SerialNumber]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 获取磁盘分区序列号
        /// </summary>
        /// <returns></returns>
        public string VolumeSerial(string volume)
        {
            string str = "";
            try
            {
                // The volume is inserted verbatim into a WMI object path, e.g. "C:" gives
                // win32_logicaldisk.deviceid="C:", so the caller must pass the drive letter with
                // its colon.
                ManagementObject d = new ManagementObject("win32_logicaldisk.deviceid=" + "\"" + volume + "\"");
                // Get loads the instance; an unknown drive throws here, is logged, and the result
                // falls back through FormatEmpty.
                d.Get();

                str = d.GetPropertyValue("VolumeSerialNumber")?.ToString();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取磁盘信息[VolumeSerialNumber]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 读取磁盘信息
        /// </summary>
        /// <returns></returns>
        private List<gdisk> ReadDisksBySmart()
        {

            List<gdisk> result = new List<gdisk>();
            try
            {
                // The scan asks smartctl, from the Lib folder under ServiceManager.ExesRoot, to
                // list devices as JSON.
                string commandScan = $"{Path.Combine(ServiceManager.ExesRoot, "Lib", "smartctl.exe")}  --scan -j";
                // Each smartctl run is limited to 10 seconds, so the scan plus one query per
                // device bounds the total wait.
                var stinfo = JsonHelper.DeserializeObject<scanresult>(WinAPIHelper.ExecCommandWithTask(commandScan, limitSecond: 10));
                // Unparsable or empty output gives an empty list, which makes the callers use the
                // WMI readers.
                if (stinfo == null || stinfo.devices == null) { return result; }

                foreach (var dev in stinfo.devices)
                {
                    // Each device is queried by the name the scan reported, again with JSON
                    // output.
                    var commandInfo = $"{Path.Combine(ServiceManager.ExesRoot, "Lib", "smartctl.exe")}  -i {dev.name} -j";
                    var disk = JsonHelper.DeserializeObject<gdisk>(WinAPIHelper.ExecCommandWithTask(commandInfo, limitSecond: 10));
                    // Disks lacking a model or serial are dropped, so every returned entry has
                    // both fields set.
                    if (disk == null || string.IsNullOrWhiteSpace(disk.model_name)
                        || string.IsNullOrWhiteSpace(disk.serial_number)) { continue; }

                    // Entries are deduplicated by serial, so one disk reported under two device
                    // names appears once.
                    if (result.Contains(p => p.serial_number == disk.serial_number)) { continue; }

                    // An exception at any point ends the loop and keeps the disks already added.
                    result.Add(disk);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            ServiceManager.LogDebug($"ReadDisksBySmart:{JsonHelper.SerializeObject(result)}");
            return result;
        }

        /// <summary>
        /// 光驱列表
        /// </summary>
        /// <returns></returns>
        public List<string> CDROM()
        {
            List<string> result = new List<string>();
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_CDROMDrive");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // Drive names are deduplicated and then sorted.
                    string str = mo.Properties["Name"].Value.ToString();
                    if (!result.Contains(str)) result.Add(str);

                }
                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
            return result;
        }

        /// <summary>
        /// 光驱
        /// </summary>
        /// <returns></returns>
        public string CDROMStr()
        {
            var list = CDROM();
            return FormatEmpty(list, "无法获取光驱信息，请换台电脑重新生成！");
        }

        /// <summary>
        /// 网卡描述
        /// </summary>
        /// <param name="onlyEnabled">是否只读启用的</param>
        /// <returns></returns>
        public List<string> NetworkCaption(bool onlyEnabled)
        {
            List<string> result = new List<string>();
            try
            {
                ManagementClass wmiClass = new ManagementClass("Win32_NetworkAdapter");
                foreach (ManagementObject mo in wmiClass.GetInstances())
                {
                    // The PNP device ID is upper-cased so the PCI and USB checks ignore case.
                    string type = mo["PNPDeviceID"]?.ToString().ToUpper();

                    // Adapters without a PNP device ID, or whose ID mentions neither PCI nor USB,
                    // are skipped.
                    if (string.IsNullOrEmpty(type) || !type.Contains("PCI") && !type.Contains("USB"))
                    {
                        continue;
                    }

                    var name = mo["Description"]?.ToString();
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    // No deduplication is done here, so two adapters with the same description
                    // both appear.
                    result.Add(name);

                    // The cap of 30 is applied before sorting, so the kept entries are the first
                    // 30 enumerated, not the first 30 in sorted order.
                    if (result.Count >= 30)
                    {
                        break;
                    }
                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// 网卡描述
        /// </summary>
        /// <param name="onlyEnabled">是否只读启用的</param>
        /// <returns></returns>
        public string NetworkCaptionStr(bool onlyEnabled)
        {
            var list = NetworkCaption(onlyEnabled);
            return FormatEmpty(list, "无法获取网卡信息[Description]，请启用网卡或换台电脑重新生成！");
        }

        /// <summary>
        /// 物理地址
        /// </summary>
        /// <param name="onlyEnabled">是否只读启用的</param>
        /// <returns></returns>
        public List<string> Mac(bool onlyEnabled)
        {
            List<string> result = new List<string>();
            try
            {
                ManagementClass wmiClass = new ManagementClass("Win32_NetworkAdapter");

                foreach (ManagementObject mo in wmiClass.GetInstances())
                {
                    string type = mo["PNPDeviceID"]?.ToString().ToUpper();

                    if (string.IsNullOrEmpty(type) || !type.Contains("PCI") && !type.Contains("USB"))
                    {
                        continue;
                    }

                    // The address is upper-cased with colons removed, e.g. "00:1a:2b:3c:4d:5e"
                    // becomes "001A2B3C4D5E". This is the form that IP compares with
                    // PhysicalAddress.ToString.
                    var name = mo["MACAddress"]?.ToString().ToUpper().Replace(":", "");
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }

                    result.Add(name);

                    if (result.Count >= 30)
                    {
                        break;
                    }
                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// 物理地址
        /// </summary>
        /// <param name="onlyEnabled">是否只读启用的</param>
        /// <returns></returns>
        public string MacStr(bool onlyEnabled)
        {
            var list = Mac(onlyEnabled);
            return FormatEmpty(list, "无法获取网卡信息[MacAddress]，请启用网卡或换台电脑重新生成！");
        }

        /// <summary>
        /// 电脑IP
        /// </summary>
        /// <returns></returns>
        public List<string> IP()
        {
            int ipcount = 0;
            List<string> result = new List<string>();
            try
            {
                // The normalised MAC list limits the interfaces whose addresses are collected
                // below.
                List<string> m = Mac(true);

                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only interfaces of type Ethernet are examined; other types, such as
                    // Wireless80211, are skipped even when their MAC is in m.
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        PhysicalAddress address = ni.GetPhysicalAddress();
                        // PhysicalAddress.ToString gives uppercase hex without separators, which
                        // matches the entries built by Mac.
                        if (!m.Contains(address.ToString()))
                        {
                            continue;
                        }
                        IPInterfaceProperties ipProperties = ni.GetIPProperties();
                        UnicastIPAddressInformationCollection ipCollection = ipProperties.UnicastAddresses;
                        foreach (UnicastIPAddressInformation ipadd in ipCollection)
                        {
                            // Only IPv4 addresses are kept.
                            if (ipadd.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                result.Add(ipadd.Address.ToString());
                            }
                        }
                    }
                }

                // When no matching adapter gave an IPv4 address, the addresses resolved for the
                // host name are used instead.
                if (result.Count <= 0)
                {
                    foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                    {
                        // Because ipcount is incremented before the test, at most 10 resolved
                        // addresses are examined, IPv6 ones included.
                        if (++ipcount > 10) break;

                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            if (!result.Contains(ip.ToString())) result.Add(ip.ToString());
                    }
                }

                result.Sort();
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// 电脑IP
        /// </summary>
        /// <returns></returns>

        public string IPStr()
        {
            var list = IP();
            return FormatEmpty(list, "无法获取网卡信息[IPAddress]，请启用网卡或换台电脑重新生成！");
        }
        /// <summary>
        /// 操作系统名称
        /// </summary>
        /// <returns></returns>
        public string WindowsCaption()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["Caption"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
            return FormatEmpty(str, "无法获取操作系统信息[Caption]，请换台电脑重新生成！");
        }

        /// <summary>
        /// 取得构建号
        /// </summary>
        /// <returns></returns>
        public string WindowsBuildNumber()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["BuildNumber"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取操作系统信息[BuildNumber]，请换台电脑重新生成！");
        }


        /// <summary>
        /// 取得Windows系列号
        /// </summary>
        /// <returns></returns>
        public string WindowsSerial()
        {
            string str = "";
            try
            {
                ManagementClass cimobject2 = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    str = mo.Properties["SerialNumber"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
            return FormatEmpty(str, "无法获取操作系统信息[SerialNumber]，请换台电脑重新生成！");
        }

        public string WindowsInfos()
        {
            // The three values are read through GIssuance.Hardware rather than through this
            // instance, then joined with spaces.
            string str = string.Format("{0} {1} {2}", GIssuance.Hardware.WindowsCaption(), GIssuance.Hardware.WindowsBuildNumber(), GIssuance.Hardware.WindowsSerial());
            return FormatEmpty(str, "无法获取操作系统信息，请换台电脑重新生成！");
        }

        /// <summary>
        /// 计算机名
        /// </summary>
        /// <returns></returns>
        public string ComputerName()
        {
            string str = "";
            try
            {
                // The environment variable is tried first; DNS is used only when it is missing or
                // empty.
                string s = Environment.GetEnvironmentVariable("ComputerName");
                if (String.IsNullOrEmpty(s)) //如果为空则使用dns获取
                    s = Dns.GetHostName();
                str = s;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }

            return FormatEmpty(str, "无法获取电脑信息[ComputerName]，请换台电脑重新生成！");
        }

        /// <summary>
        /// Shared by every single-value reader: decides between returning the value and applying
        /// the FormatUnknownSort rule, and msg is used only in Exception mode.
        /// </summary>
        private string FormatEmpty(string value, string msg)
        {
            // The separator "、" is removed before the emptiness test, so a value such as "、、 "
            // counts as empty while the original value is returned when it has content.
            if (!string.IsNullOrEmpty(value?.Replace("、", "")?.Trim())) return value;

            // The default branch throws only when FormatUnknownSort holds a value not listed here.
            switch (FormatUnknownSort)
            {
                case HardwareUnknownEnum.EmptyString:
                    return "";
                case HardwareUnknownEnum.MessageString:
                    return "无法获取";
                case HardwareUnknownEnum.Exception:
                    throw new Exception(msg);
                default:
                    throw new Exception($"不支持的FormatUnknownSort类型[{FormatUnknownSort}]");
            }
        }
        private string FormatEmpty(List<string> list, string msg)
        {
            // The incoming list is logged before any decision, including when it is null.
            ServiceManager.LogDebug($"FormatEmpty:{JsonHelper.SerializeObject(list)}");

            // At least one entry must be non-blank after trimming. Then at most the first three
            // entries are joined with "、"; e.g. four MACs A, B, C, D give "A、B、C".
            if (list != null && list.Count > 0 && list.Count(p => !string.IsNullOrEmpty(p?.Trim())) > 0)
                return list.Take(3).Join("、");

            switch (FormatUnknownSort)
            {
                case HardwareUnknownEnum.EmptyString:
                    return "";
                case HardwareUnknownEnum.MessageString:
                    return "无法获取";
                case HardwareUnknownEnum.Exception:
                    throw new Exception(msg);
                default:
                    throw new Exception($"不支持的FormatUnknownSort类型[{FormatUnknownSort}]");
            }
        }

        /// <summary>
        /// Defaults to EmptyString, so readers return "" instead of throwing unless a caller
        /// changes this before calling them. The setting affects both FormatEmpty overloads for
        /// this instance.
        /// </summary>
        public HardwareUnknownEnum FormatUnknownSort { get; set; } = HardwareUnknownEnum.EmptyString;
    }

    /// <summary>
    /// One disk as read from smartctl's -i JSON output; the lowercase property names match the JSON
    /// keys so deserialization can map them by name.
    /// </summary>
    public class gdisk
    {
        public string model_name { get; set; }
        public string serial_number { get; set; }
    }
    /// <summary>
    /// One entry of the smartctl --scan device list; only name is used, to build the per-device
    /// query.
    /// </summary>
    public class device
    {
        public string name { get; set; }
        public string info_name { get; set; }
        public string type { get; set; }
        public string protocol { get; set; }
    }
    /// <summary>
    /// Root of the --scan JSON; a null devices list is treated as no disks found.
    /// </summary>
    public class scanresult
    {
        public List<device> devices { get; set; }
    }
}

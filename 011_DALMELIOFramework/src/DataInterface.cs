/*
 * Supplies string-typed upload values that are read live on each property access. GDataInterface
 * adds static helpers that lower-case or upper-case an object's ToSafeString text.
 * DataInterfaceBase reads region, industry, specialty, app and version values from ServiceManager
 * and the clock, and fixes only its unique identifier at construction. DataInterfaceModelBase adds
 * lock and signature values from GIssuance.Security and machine details from GIssuance.Hardware.
 * Every property is virtual, so derived classes can replace single values.
 */
using System;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 数据接口
    /// 1）接口通用性以政府上传接口标准XML文件模板（或DTD）为依据。设计的接口只用到达到相关政府上传平台为目的。
    /// 2）接口中的数据不参与客户端业务过程中的计算，数据仅供政府上传使用，因此引擎基础类型统一设置位string。
    /// 3）省级扩展字段通过继承实现，便于管理。
    /// 4）为了对扩展定制进行保护，此类有意简化处理。
    /// 5）接口封装尽量保证每个节点的数据类型明确
    /// </summary>
    public class GDataInterface
    {
        public static string ToLower(object item)
        {
            return item.ToSafeString().ToLower();
        }
        public static string ToUpper(object item)
        {
            return item.ToSafeString().ToUpper();
        }
    }
    public class DataInterfaceBase : GDataInterface
    {
        public DataInterfaceBase()
        {
            // Set once here, so repeated reads of 标书文件唯一标识 return the same hyphenated GUID; the
            // other properties are recomputed on each get.
            标书文件唯一标识 = GuidHelper.GetGuid();
        }
        /// <summary>
        /// Local time on a 24-hour clock; two reads can give different values.
        /// </summary>
        public virtual string 生成时间 { get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public virtual string 专业标识 { get { return ServiceManager.Region.专业标识; } }
        public virtual string 地区 { get { return ServiceManager.Region.地区.名称; } }
        public virtual string 行业 { get { return ServiceManager.Region.行业.名称; } }
        /// <summary>
        /// Yields null when the region has no 子行业, while 地区, 行业 and 专业 are dereferenced without a
        /// null check.
        /// </summary>
        public virtual string 子行业 { get { return ServiceManager.Region.子行业?.名称; } }
        public virtual string 专业 { get { return ServiceManager.Region.专业.名称; } }
        public virtual string 软件码 { get { return ServiceManager.Hardware.AppId; } }
        public virtual string 工具软件厂商 { get { return "示例工具厂商"; } }
        public virtual string 工具版本 { get { return ServiceManager.RModule.Region.当前版本; } }
        public virtual string 标书文件唯一标识 { get; private set; }
    }
    public class DataInterfaceModelBase : DataInterfaceBase
    {
        public virtual string 锁硬件序列号 { get { return GIssuance.Security.CA锁硬件序列号; } }
        public virtual string CA厂商 { get { return GIssuance.Security.CA厂商; } }
        public virtual string 签名公钥 { get { return GIssuance.Security.签名公钥; } }
        public virtual string 加密公钥 { get { return GIssuance.Security.加密公钥; } }
        public virtual string 数字签名 { get { return GIssuance.Security.数字签名; } }
        public virtual string 数字信封 { get { return GIssuance.Security.数字信封; } }
        /// <summary>
        /// These six read through the detailed hardware properties below, so overriding for example
        /// 硬盘型号 in a subclass also changes 硬盘.
        /// </summary>
        public virtual string CPU { get { return CPU功能编码; } }
        public virtual string 内存序列号 { get { return 内存硬件编码; } }
        public virtual string 主板 { get { return 主板型号; } }
        public virtual string BIOS { get { return 主板BIOS; } }
        public virtual string 硬盘 { get { return 硬盘型号; } }
        public virtual string 网卡 { get { return MAC地址; } }

        public virtual string CPU型号 { get { return GIssuance.Hardware.CPUCaption(); } }
        public virtual string CPU功能编码 { get { return GIssuance.Hardware.CPU_ProcessorId(); } }
        public virtual string 内存型号 { get { return GIssuance.Hardware.MemoryCaptionStr(); } }
        public virtual string 内存硬件编码 { get { return GIssuance.Hardware.MemorySerialStr(); } }
        public virtual string 主板型号 { get { return GIssuance.Hardware.BoardCaption(); } }
        public virtual string 主板硬件编码 { get { return GIssuance.Hardware.BoardID(); } }
        public virtual string 主板BIOS { get { return GIssuance.Hardware.BIOS(); } }
        public virtual string 硬盘型号 { get { return GIssuance.Hardware.DiskNameStr(); } }
        public virtual string 硬盘硬件编码 { get { return GIssuance.Hardware.DiskIDStr(); } }
        public virtual string 网卡型号 { get { return GIssuance.Hardware.NetworkCaptionStr(true); } }
        public virtual string MAC地址 { get { return GIssuance.Hardware.MacStr(true); } }
        public virtual string IP地址 { get { return GIssuance.Hardware.IPStr(); } }
        public virtual string 操作系统 { get { return GIssuance.Hardware.WindowsInfos(); } }
        public virtual string 计算机名称 { get { return GIssuance.Hardware.ComputerName(); } }
        /// <summary>
        /// Returns 软件码, so an override of 软件码 also changes this value.
        /// </summary>
        public virtual string 软件安装码 { get { return 软件码; } }
    }
}

/*
 * Reads hardware and system details from a ComputerInfo instance and stores each one in the shared
 * Model under a fixed Chinese key, so later atoms can read them from the model.
 */
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 电脑信息原子类
    /// </summary>
    public class ComputerInfoAtom : Atom
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public ComputerInfoAtom(XmlNode conf, BaseDataModel model, string dir) : base(conf, model, dir)
        {

        }
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // There is no try here, so an exception raised while gathering any property reaches
            // the caller instead of becoming a false result; otherwise the atom always reports
            // success.
            ComputerInfo manager = new ComputerInfo();
            this.Model.SetValue("CPU", manager.CPUInfo);
            this.Model.SetValue("主板", manager.BaseBoardInfo);
            this.Model.SetValue("BIOS", manager.BIOSInfo);
            this.Model.SetValue("硬盘", manager.DiskIDInfo);
            this.Model.SetValue("网卡", manager.MacAddressInfo);
            this.Model.SetValue("操作系统", manager.SystemInfo);
            this.Model.SetValue("IP地址", manager.IpAddressInfo);
            this.Model.SetValue("内存序列号", manager.MemorySerialNumber);
            return true;
        }
        /// <summary>
        /// 类型名
        /// </summary>
        /// <returns></returns>
        public override string Type()
        {
            return "ComputerInfo";
        }
    }
}

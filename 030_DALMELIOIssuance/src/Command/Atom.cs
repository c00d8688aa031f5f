using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    /// <summary>
    /// 发售工具原子类
    /// </summary>
    public abstract class Atom
    {
        /// <summary>
        /// 原子执行方法
        /// </summary>
        /// <returns></returns>
        public abstract bool Execute();
        /// <summary>
        /// 原子类型名称
        /// </summary>
        /// <returns></returns>
        public abstract string Type();
        /// <summary>
        /// 原子配置节点
        /// </summary>
        public XmlNode Config { get; set; }
        /// <summary>
        /// 原子模型
        /// </summary>
        public BaseDataModel Model { get; set; }
        /// <summary>
        /// 原子工作目录
        /// </summary>
        public string WorkDir { get; set; }
        /// <summary>
        /// 原子元素源
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 原子元素目标
        /// </summary>
        public string Dest { get; set; }
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="conf">原子配置节点</param>
        /// <param name="model">原子模型</param>
        /// <param name="dir">原子工作目录</param>
        public Atom(XmlNode conf, BaseDataModel model,string dir)
        {
            // Config must be an XmlElement; any other node kind makes the cast null and the
            // constructor throw. GetAttribute returns an empty string for a missing attribute, so
            // Source and Dest are never null.
            this.Config = conf;
            this.Model = model;
            this.WorkDir = dir;
            this.Source = (conf as XmlElement).GetAttribute("Source");
            this.Dest = (conf as XmlElement).GetAttribute("Dest");
        }
        /// <summary>
        /// 原子执行是否启用
        /// </summary>
        /// <returns></returns>
        public virtual bool IsEnabled()
        {
            // A missing Enabled value counts as enabled, through the true default passed to
            // ToSafeBoolean.
            return new DataModel(this.Config).GetValue("Enabled").ToSafeBoolean(true);
        }
        /// <summary>
        /// 原子日志
        /// </summary>
        public static List<Tuple<string,string>> Logs = new List<Tuple<string, string>>();
        /// <summary>
        /// 原子执行日志方法
        /// </summary>
        /// <param name="log"></param>
        public void Trace(string log)
        {

        }
        /// <summary>
        /// 原子执行警告方法
        /// </summary>
        /// <param name="log"></param>
        public void Warning(string log)
        {

        }
        /// <summary>
        /// 原子执行错误信息输出方法
        /// </summary>
        /// <param name="log"></param>
        public void Error(string log)
        {
        }
        /// <summary>
        /// 原子日志类型
        /// </summary>
        enum LogType
        {
            TRACE,
            WARNING,
            ERROR
        }
    }
}

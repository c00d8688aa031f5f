/*
 * Flattens a region add-in description into one object for a chosen solution kind. The constructor
 * copies the region's nodes and flags, and picks the tender, bid or viewing configuration
 * according to the sort argument. It then turns each configured file name into a full path: under
 * the given folder, or under ServiceManager.ExesRoot for names starting with "#". Empty names
 * become empty strings rather than paths.
 */
using System;
using System.Windows;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.IO;

namespace DALMELIO.Framework
{
    public class GRegion : MarshalByRefObjectWithoutTimeOut
    {
        /// <summary>
        /// Leaves every property at its default; values come only from the other constructor or
        /// from the setters.
        /// </summary>
        public GRegion()
        {

        }
        public GRegion(GRegionAddIn value, ESolutionSort sort, string folder,string vers)
        {
            this.专业 = value.地区信息.专业;
            this.专业标识 = value.专业标识;
            this.允许答疑建投标 = value.允许答疑建投标;
            this.是否有清单 = value.是否有清单;
            this.地区 = value.地区信息.地区;
            this.子行业 = value.地区信息.子行业;
            this.扩展名 = value.扩展名;
            this.行业 = value.地区信息.行业;

            this.升级地址 = value.升级地址;
            this.启用升级轮询 = value.启用升级轮询;
            // The current version comes from the caller, not from the add-in.
            this.当前版本 = vers;
            this.业务版本 = value.业务版本;
            this.最低软件版本 = value.最低软件版本;
            // True when any of three things holds: automatic package download, the add-in's own
            // flag, or a non-empty 业务版本. For example, 业务版本 set with both flags false still gives
            // true.
            this.工程限定软件版本 = (value.自动下载工程业务包 || value.工程限定软件版本) || !string.IsNullOrEmpty(value.业务版本);
            this.广小二地址 = value.广小二地址;
            this.启用GUX平台 = value.启用GUX平台;


            RSlnCfg cfg = null;
            // Any sort other than these three throws before any path is built.
            switch(sort)
            {
                case ESolutionSort.招标:
                    cfg=value.地区配置.招标;
                    break;
                case ESolutionSort.投标:
                    cfg = value.地区配置.投标;
                    break;
                case ESolutionSort.标书查看:
                    cfg = value.地区配置.标书查看;
                    break;
                default:
                    throw new Exception("未配置的类型，不能识别");
            }
            this.停用的历史版本 = cfg.停用的历史版本;
            // Example: "#tools/a.dll" becomes ExesRoot/tools/a.dll once TrimStart drops the #,
            // "a.dll" becomes folder/a.dll, and empty or null gives "".
            this.模块 =string.IsNullOrEmpty(cfg.模块)?"": cfg.模块.StartsWith("#")? Path.Combine(ServiceManager.ExesRoot, cfg.模块.TrimStart("#")) : Path.Combine(folder, cfg.模块);
            // The template always gets .zip appended and has no # form: "tpl" becomes
            // folder/tpl.zip.
            this.范本 =string.IsNullOrEmpty(cfg.范本)?"": Path.Combine(folder, cfg.范本)+".zip";
            this.范本模块 =string.IsNullOrEmpty(cfg.范本模块)?"": cfg.范本模块.StartsWith("#") ? Path.Combine(ServiceManager.ExesRoot, cfg.范本模块.TrimStart("#")):Path.Combine(folder, cfg.范本模块);
            // The signing and encryption entries come from the shared region configuration, so
            // they are the same whatever the sort, and they always resolve under folder.
            this.签章 =string.IsNullOrEmpty(value.地区配置.签章)?"": Path.Combine(folder, value.地区配置.签章);
            this.签章64 =string.IsNullOrEmpty(value.地区配置.签章64)?"": Path.Combine(folder, value.地区配置.签章64);
            this.加解密 =string.IsNullOrEmpty(value.地区配置.加解密)?"": Path.Combine(folder, value.地区配置.加解密);
            this.加解密64 =string.IsNullOrEmpty(value.地区配置.加解密64)?"": Path.Combine(folder, value.地区配置.加解密64);

            // Null becomes "" here, while the phone and QQ fields below are copied as they are and
            // can stay null.
            this.软件标题 =string.IsNullOrEmpty(cfg.软件标题)?"": cfg.软件标题;
            this.联系电话 = cfg.联系电话;
            this.联系QQ = cfg.联系QQ;
        }

        public string 专业标识 { get; set; }
        public RNode 地区 { get; set; }
        public RNode 行业 { get; set; }
        public RNode 子行业 { get; set; }
        public RNode 专业 { get; set; }

        public string 模块 { get; set; }
        public string 范本 { get; set; }
        public string 范本模块 { get; set; }

        public string 签章 { get; set; }
        public string 签章64 { get; set; }
        public string 加解密 { get; set; }
        public string 加解密64 { get; set; }

        public string 软件标题 { get; set; }
        public string 联系电话 { get; set; }
        public string 联系QQ { get; set; }
        public string 升级地址 { get; set; }
        public bool 启用升级轮询 { get; set; }
        public string 当前版本 { get; set; }
        public string 业务版本 { get; set; }
        public string 最低软件版本 { get; set; }

        /// <summary>
        /// <para>Name:波扬检或工程需要提升+刷新软件能力的时候，客户端能够自动退出</para>
        /// </summary>
        public bool 工程限定软件版本 { get; set; }

        /// <summary>
        /// Copied unchanged from the selected configuration.
        /// </summary>
        public string 停用的历史版本 { get; set; }

        /// <summary>
        /// <para>Name:召之即返需求</para>
        /// </summary>
        public RExt 扩展名 { get; set; }

        public bool 允许答疑建投标 { get; set; }

        public bool 是否有清单 { get; set; }

        /// <summary>
        /// 广小二的地址
        /// </summary>
        public string 广小二地址 { get; set; }

        /// <summary>
        /// 启用GUX平台
        /// </summary>
        public bool 启用GUX平台 { get; set; }

    }
}

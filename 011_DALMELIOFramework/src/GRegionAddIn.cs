/*
 * Plain data classes describing one region add-in. GRegionAddIn keeps the region's four
 * classification nodes in RegionInfo and its per-solution settings in RSlnInfo. RSlnInfo holds one
 * RSlnCfg each for tender, bid and document viewing, plus signing and encryption file names shared
 * by all three. GRegion's constructor reads these classes and resolves the file names to full
 * paths.
 */
using System.Windows;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace DALMELIO.Framework
{
    public class GRegionAddIn : MarshalByRefObjectWithoutTimeOut
    {
        public string 专业标识 { get; set; }
        public RegionInfo 地区信息 { get; set; }
        public RSlnInfo 地区配置 { get; set; }

        /// <summary>
        /// 召之即返需求
        /// </summary>
        public RExt 扩展名 { get; set; }

        /// <summary>
        /// 标识是否允许答疑建投标
        /// </summary>
        public bool 允许答疑建投标 { get; set; }

        public bool 是否有清单 { get; set; }

        /// <summary>
        /// 轮询地址
        /// </summary>
        public string 升级地址 { get; set; }
        /// <summary>
        /// Defaults to true, as does 启用GUX平台, so an add-in that omits these settings gets them
        /// switched on.
        /// </summary>
        public bool 启用升级轮询 { get; set; } = true;

        /// <summary>
        /// 接口组件地址
        /// </summary>
        public string 广小二地址 { get; set; }

        /// <summary>
        /// 是否使用GUX定位
        /// </summary>
        public bool 启用GUX平台 { get; set; } = true;

        /// <summary>
        /// 业务版本（工程最低业务版本）
        /// </summary>
        public string 业务版本 { get; set; }

        public string 最低软件版本 { get; set; }

        /// <summary>
        /// <para>Name:波扬检或工程需要提升+刷新软件能力的时候，客户端能够自动退出</para>
        /// </summary>
        public bool 工程限定软件版本 { get; set; } = false;

        /// <summary>
        /// 下载工程文件时自动下载软件业务包
        /// </summary>
        public bool 自动下载工程业务包 { get; set; } = false;
    }

    public class RegionInfo : MarshalByRefObjectWithoutTimeOut
    {
        public RNode 地区 { get; set; }
        public RNode 行业 { get; set; }
        public RNode 子行业 { get; set; }
        public RNode 专业 { get; set; }
    }
    public class RNode : MarshalByRefObjectWithoutTimeOut
    {
        public string 名称 { get; set; }
        public string 显示名 { get; set; }
        public string 图标 { get; set; }
        public int 顺序 { get; set; }
        /// <summary>
        /// Nodes start enabled unless set otherwise.
        /// </summary>
        public bool 启用 { get; set; } = true;
    }
    public class RSlnInfo : MarshalByRefObjectWithoutTimeOut
    {
        public RSlnCfg 招标 { get; set; }
        public RSlnCfg 投标 { get; set; }
        public RSlnCfg 标书查看 { get; set; }
        /// <summary>
        /// Used for every solution kind; GRegion joins these names onto its folder argument.
        /// </summary>
        public string 签章 { get; set; }
        public string 签章64 { get; set; }
        public string 加解密 { get; set; }
        public string 加解密64 { get; set; }
    }
    public class RSlnCfg : MarshalByRefObjectWithoutTimeOut
    {
        /// <summary>
        /// 模块 and 范本模块 may start with "#" to be resolved under ServiceManager.ExesRoot instead of
        /// the add-in folder. 范本 is a name without its .zip extension.
        /// </summary>
        public string 模块 { get; set; }
        public string 范本 { get; set; }
        public string 范本模块 { get; set; }
        public string 软件标题 { get; set; }
        public string 联系电话 { get; set; }
        public string 联系QQ { get; set; }



        public string 停用的历史版本 { get; set; }
    }
}

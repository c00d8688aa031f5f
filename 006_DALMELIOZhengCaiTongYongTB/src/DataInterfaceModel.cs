/*
 * Exposes read-only string values for a bid data interface, computing each one on every read from
 * the shared `DataModel<Model>.Current`: its 项目信息 fields and the rows of 开标一览表. Rows are found by
 * their 类型 text, and no result is cached, so later model edits show up on the next read. 报价
 * depends on 投标报价方式, which is null unless 报价评审 is "有". 有无投标扩展信息, 小微企业产品价格 and 企业类型 share one gate:
 * 报价评审 "无" or 是否专门面向中小企业 "是" forces the defaults "无", "0" and "8". The remaining members return
 * fixed interface versions, the generation time and the assembly version.
 */
using System;
using System.Linq;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    class DataInterfaceModel : DataInterfaceModelBase
    {
        public string 项目编号 { get { return DataModel<Model>.Current.项目信息.项目编号; } }
        public string 项目名称 { get { return DataModel<Model>.Current.项目信息.项目名称; } }
        public string 标包编码 { get { return DataModel<Model>.Current.项目信息.标包编码; } }
        public string 标包名称 { get { return DataModel<Model>.Current.项目信息.标包名称; } }
        public string 投标人名称 
        {
            get
            {
                // The first row whose 类型 matches wins. A missing row gives an empty string, not
                // null.
                var row = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标单位名称");

                if (row != null)
                {
                    return row.内容;
                }
                else
                {
                    return "";
                }
            }
        }
        public string 报价
        {
            get
            {
                // When 报价评审 is not "有", 投标报价方式 is null, so 报价 is null too. Otherwise the row is
                // picked by a 类型 that follows the method. For example, "下浮率报价" reads the row typed
                // "下浮率报价". An unknown method or a missing row falls through to null.
                if (投标报价方式 == null)
                    return null;
                if (投标报价方式 == "金额报价")
                {
                    var row = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "投标报价（小写）");

                    if (row != null)
                    {
                        return row.内容;
                    }
                }
                else if (投标报价方式 == "下浮率报价")
                {
                    var row = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "下浮率报价");

                    if (row != null)
                    {
                        return row.内容;
                    }
                }
                else if (投标报价方式 == "折扣率报价")
                {
                    var row = DataModel<Model>.Current.开标一览表.FirstOrDefault(p => p.类型 == "折扣率报价");

                    if (row != null)
                    {
                        return row.内容;
                    }
                }
                return null;
            }
        }
        public string 有无投标扩展信息
        {
            get
            {
                string ds = "有";
                // Only the exact text "无" or "是" triggers the gate. Any other 报价评审 value,
                // including null, yields "有".
                if (DataModel<Model>.Current.项目信息.报价评审 == "无" || DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "是")
                {
                    ds = "无";
                }
                return ds;
            }
        }
        public string 投标报价方式
        {
            get 
            {
                // This is an exact match on "有". "无", null or any other value returns null.
                if (DataModel<Model>.Current.项目信息.报价评审 == "有")
                    return DataModel<Model>.Current.项目信息.报价方式;
                return null;
            }
        }
        public string 是否联合体投标 
        {
            // The result is the text "true" or "false", not a bool. Any value other than "是",
            // including null, gives "false".
            get { return DataModel<Model>.Current.项目信息.是否联合体投标人 == "是" ? "true" : "false"; }
        }
        public System.Collections.ObjectModel.ObservableCollection<BidOpening> 开标一览表
        {
            get
            {
                return DataModel<Model>.Current.开标一览表;
            }
        }
        public string 小微企业产品价格
        {
            get
            {
                // This uses the same gate as 有无投标扩展信息, returning "0" instead of an amount.
                if (DataModel<Model>.Current.项目信息.报价评审 == "无" || DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "是")
                {
                    return "0";
                }
                else
                {
                    string XWQYCPJG = "0";
                    // For a joint bid, the consortium amount is used only for 金额报价 or 折扣率报价 and
                    // only for the two exact settings above 30% or equal to 100%. For example, a
                    // joint bid with 金额报价 and the "≤30%" setting stays "0".
                    if (DataModel<Model>.Current.项目信息.是否联合体投标人 == "是")
                    {
                        if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价" || DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                        {
                            if (DataModel<Model>.Current.项目信息.小微企业联合体设置 == "联合体各方不全为小型、微型企业，且小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＞30%"
                                || DataModel<Model>.Current.项目信息.小微企业联合体设置 == "小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＝100%")
                                XWQYCPJG = DataModel<Model>.Current.项目信息.小微企业联合体产品金额;
                        }
                    }
                    else if (DataModel<Model>.Current.项目信息.是否联合体投标人 == "否")
                    {
                        // For a single bidder, any 投标商企业类型 except "其他" takes the amount, including
                        // null. If 是否联合体投标人 is neither "是" nor "否", the value stays "0".
                        if (DataModel<Model>.Current.项目信息.报价方式 == "金额报价" || DataModel<Model>.Current.项目信息.报价方式 == "折扣率报价")
                        {
                            if (DataModel<Model>.Current.项目信息.投标商企业类型 != "其他")
                                XWQYCPJG = DataModel<Model>.Current.项目信息.小微企业产品金额;
                        }
                    }
                    // The amount is the stored string as is, so it may be null or empty rather
                    // than "0".
                    return XWQYCPJG;
                }
            }
        }
        public string 企业类型
        {
            get
            {
                // This uses the same gate as above and returns code "8".
                if (DataModel<Model>.Current.项目信息.报价评审 == "无" || DataModel<Model>.Current.项目信息.是否专门面向中小企业 == "是")
                {
                    return "8";
                }
                else
                {
                    // Any value other than "是" takes the single-bidder branch here, unlike
                    // 小微企业产品价格, which requires "否". Joint bids map the exact setting text to
                    // "4"–"7", and unmatched text maps to "8".
                    if (DataModel<Model>.Current.项目信息.是否联合体投标人 == "是")
                    {
                        switch (DataModel<Model>.Current.项目信息.小微企业联合体设置)
                        {
                            case "联合体中不包含小型、微型企业": return "4";
                            case "小型、微型企业的协议合同金额占到联合体协议合同总金额的比例≤30%": return "5";
                            case "联合体各方不全为小型、微型企业，且小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＞30%": return "6";
                            case "小型、微型企业的协议合同金额占到联合体协议合同总金额的比例＝100%": return "7";
                            default: return "8";
                        }
                    }
                    else
                    {
                        switch (DataModel<Model>.Current.项目信息.投标商企业类型)
                        {
                            case "小型企业": return "0";
                            case "微型企业": return "1";
                            case "福利性企业": return "2";
                            case "监狱企业": return "3";
                            case "其他": return "8";
                        }
                        // An unmatched 投标商企业类型, including null, which matches no case label, falls
                        // through to "8".
                        return "8";
                    }
                }
            }
        }
        public override string 工具软件厂商 { get { return "示例软件厂商 V7.8"; } }
        public string 投标CA信息接口版本 { get { return "2.0"; } }
        public string 投标数据接口版本 { get { return "V1.0.1"; } }
        public string 投标项目信息接口版本 { get { return "1.2"; } }


        /// <summary>
        /// The time is local time with no offset, on a 24-hour clock, with a literal "T" between
        /// date and time.
        /// </summary>
        public override string 生成时间 { get { return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"); } }
        public override string 工具版本 
        {
            get 
            {
                // This reports the version of the assembly holding this class.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }


        /// <summary>
        /// The value is taken from the current region's 专业标识.
        /// </summary>
        public string 范本名称 { get { return ServiceManager.Region.专业标识; } }
    }
}

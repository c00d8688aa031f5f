using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using DALMELIO.Framework;
using Newtonsoft.Json;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 全国公共资源交易平台的客户端：信用核查与企业库（资质、营业执照、信用手册）获取。
    /// 服务地址取本模块 .dll.config 的 appSettings "PlatformServiceUrl"。
    /// 接口：GET {地址}credit?code=信用代码 返回 CreditInfo；GET {地址}company?code=信用代码 返回 {资质列表, 营业执照列表, 信用手册列表}。
    /// </summary>
    public static class CompanyInfoHelper
    {
        private static string ServiceUrl
        {
            get
            {
                // This reads the config file of this assembly, not of the host application, and
                // reopens it on each access.
                var config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                return config.AppSettings.Settings["PlatformServiceUrl"]?.Value;
            }
        }

        private static T Get<T>(string method, string code)
        {
            if (string.IsNullOrEmpty(ServiceUrl)) throw new Exception("未配置全国公共资源交易平台服务地址");
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // A trailing slash is trimmed, so 'base/' and 'base' both give
                // 'base/credit?code=…'. A null code is sent as an empty value.
                var url = ServiceUrl.TrimEnd('/') + "/" + method + "?code=" + Uri.EscapeDataString(code ?? "");
                // A JSON null reply yields null. Network and parse errors propagate to the caller.
                return JsonConvert.DeserializeObject<T>(client.DownloadString(url));
            }
        }

        /// <summary>
        /// 投标单位（或联合体各成员）的名称与统一社会信用代码
        /// </summary>
        public static List<KeyValuePair<string, string>> Bidders()
        {
            var bidder = DataModel<Model>.Current.投标信息;
            // Only the exact text 是 selects the member list. Anything else, null included, is
            // treated as a single bidder.
            if (bidder.是否联合体投标 == "是")
                return bidder.联合体列表.Select(p => new KeyValuePair<string, string>(p.单位名称, p.社会统一信用代码)).ToList();
            return new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(bidder.投标单位名称, bidder.社会统一信用代码) };
        }

        /// <summary>
        /// 查询各投标单位的信用信息
        /// </summary>
        public static ObservableCollection<CreditInfo> QueryCredits()
        {
            // Unknown codes still produce a placeholder row, so the result keeps one entry per
            // bidder.
            return new ObservableCollection<CreditInfo>(Bidders().Select(b => Get<CreditInfo>("credit", b.Value) ?? new CreditInfo { 统一社会信用代码 = b.Value, 单位名称 = b.Key, 说明 = "平台无此单位信息" }));
        }

        /// <summary>
        /// 信用核查：每个投标单位都须在平台登记、名称一致且不是失信单位
        /// </summary>
        public static bool CheckCredit(ref string info)
        {
            try
            {
                var errors = new List<string>();
                foreach (var b in Bidders())
                {
                    // No request is made for an empty code.
                    if (string.IsNullOrEmpty(b.Value)) { errors.Add($"{b.Key}的统一社会信用代码为空"); continue; }
                    var credit = Get<CreditInfo>("credit", b.Value);
                    // Each bidder adds at most one message, checked in order: registration, then
                    // name match, then blacklist.
                    if (credit == null) errors.Add($"全国公共资源交易平台中没有{b.Key}({b.Value})的信息");
                    else if (credit.单位名称 != b.Key) errors.Add($"统一社会信用代码{b.Value}在平台登记的单位名称为{credit.单位名称}，与{b.Key}不一致");
                    else if (credit.是否失信) errors.Add($"{b.Key}为失信单位：{credit.说明}");
                }
                info = string.Join("\r\n", errors);
                return errors.Count == 0;
            }
            catch (Exception ex)
            {
                // Any exception, an unconfigured address included, drops the messages gathered so
                // far and fails the check.
                ServiceManager.LogError("信用核查", ex);
                info = "获取全国公共资源交易平台信息失败：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 清空企业库选择，准备重新获取
        /// </summary>
        public static void SetDefaultQYKValue()
        {
            var model = DataModel<Model>.Current;
            model.企业资质列表.Clear();
            model.营业执照列表.Clear();
            model.企业信用管理档案列表.Clear();
            model.企业资质列表选择.Clear();
            model.营业执照列表选择.Clear();
            model.企业信用管理档案列表选择.Clear();
        }

        /// <summary>
        /// 从平台获取企业库信息，填入模型
        /// </summary>
        public static bool GetCompanyInfos()
        {
            try
            {
                var model = DataModel<Model>.Current;
                var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Only the first listed bidder's library is fetched. With no bidders the code is
                // null.
                var code = Bidders().Select(b => b.Value).FirstOrDefault();
                // A null reply becomes empty lists, so the loops below add nothing.
                var data = Get<PlatformCompany>("company", code) ?? new PlatformCompany();
                model.企业资质数据 = new GG平台企业库资质数据 { 统一社会信用代码 = code, 获取时间 = now, 资质列表 = data.资质列表 };
                model.营业执照列表数据 = new GG平台企业库营业执照数据 { 统一社会信用代码 = code, 获取时间 = now, 营业执照列表 = data.营业执照列表 };
                model.企业信用管理档案列表数据 = new GG平台企业库信用手册数据 { 统一社会信用代码 = code, 获取时间 = now, 信用手册列表 = data.信用手册列表 };
                // Items are appended. Without SetDefaultQYKValue first, a repeat fetch duplicates
                // them.
                foreach (var x in data.资质列表) model.企业资质列表.Add(x);
                foreach (var x in data.营业执照列表) model.营业执照列表.Add(x);
                foreach (var x in data.信用手册列表) model.企业信用管理档案列表.Add(x);
                return true;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError("获取企业库", ex);
                GMessageHelper.ShowWarningInfo("获取全国公共资源交易平台企业库信息失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The list initializers keep the lists empty and iterable when a reply omits a key.
        /// </summary>
        private class PlatformCompany
        {
            public ObservableCollection<G企业资质> 资质列表 { get; set; } = new ObservableCollection<G企业资质>();
            public ObservableCollection<G营业执照> 营业执照列表 { get; set; } = new ObservableCollection<G营业执照>();
            public ObservableCollection<G企业信用管理档案> 信用手册列表 { get; set; } = new ObservableCollection<G企业信用管理档案>();
        }
    }
}

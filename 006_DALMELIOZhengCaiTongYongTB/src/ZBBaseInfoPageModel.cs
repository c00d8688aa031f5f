using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// Tender data page: what the bidder's SyncZBData takes over (project code and name, the lots
    /// with their settings and opening-table rows) and the procurement document the file carries.
    /// </summary>
    public class ZBBaseInfoPageModel : WpfPageModel
    {
        /// <summary>
        /// The row types BidOpening.ValidateExpr knows on the bidder side.
        /// </summary>
        public static string[] 类型集合 { get; } = { "投标单位名称", "投标报价（小写）", "投标报价（大写）", "下浮率报价", "折扣率报价", "交付期（日历天）", "其他" };
        public static string[] 是否 { get; } = { "是", "否" };
        public static string[] 有无 { get; } = { "有", "无" };
        public static string[] 报价方式集合 { get; } = { "金额报价", "下浮率报价", "折扣率报价" };

        /// <summary>
        /// This is static so that any work directory can locate its procurement document without a
        /// page instance.
        /// </summary>
        public static string DocumentOf(string workDir)
        {
            return Path.Combine(workDir, "采购文件", "采购文件.pdf");
        }

        /// <summary>
        /// These two names are what SumErrorCount passes to SumValidateErrors.
        /// </summary>
        [Required]
        public string 项目编号
        {
            // The value lives in DataModel<Model>.Current, and this page keeps no copy of its own.
            get { return DataModel<Model>.Current.项目信息.项目编号; }
            set
            {
                if (String.Equals(项目编号, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.项目编号 = value;
                RaisePropertyChanged("项目编号");
            }
        }

        [Required]
        public string 项目名称
        {
            get { return DataModel<Model>.Current.项目信息.项目名称; }
            set
            {
                if (String.Equals(项目名称, value, StringComparison.Ordinal)) return;
                DataModel<Model>.Current.项目信息.项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }

        public ObservableCollection<BidInfo> 标包信息列表
        {
            get { return DataModel<Model>.Current.标包信息列表; }
        }

        private BidInfo _SelectedBidInfo;
        public BidInfo SelectedBidInfo
        {
            get { return _SelectedBidInfo; }
            set
            {
                if (Object.Equals(_SelectedBidInfo, value)) return;
                _SelectedBidInfo = value;
                RaisePropertyChanged("SelectedBidInfo");
            }
        }

        public string 采购文件 { get; }

        private string _BtnText;
        public string BtnText
        {
            get { return _BtnText; }
            set
            {
                if (String.Equals(_BtnText, value, StringComparison.Ordinal)) return;
                _BtnText = value;
                RaisePropertyChanged("BtnText");
            }
        }

        public RelayCommand ImportCommand { get; }
        public RelayCommand AddBidCommand { get; }
        public RelayCommand DeleteBidCommand { get; }

        public ZBBaseInfoPageModel()
        {
            // The path is fixed from the solution that is current when the page is built.
            采购文件 = DocumentOf(ServiceManager.SlnService.CurrentSln.WorkDir);
            BtnText = File.Exists(采购文件) ? "重新导入采购文件" : "导入采购文件";
            // This is null when there are no lots.
            SelectedBidInfo = 标包信息列表.FirstOrDefault();

            ImportCommand = new RelayCommand(sender =>
            {
                try
                {
                    // UpdateWorkBench runs whether or not the import succeeded, so error counts
                    // are refreshed either way.
                    GFileHelper.SelectAndImportFile(采购文件, "*.doc;*.docx;*.pdf", true, (succeed, extensionOfSource) =>
                    {
                        if (succeed)
                            BtnText = "重新导入采购文件";
                        ServiceManager.UpdateWorkBench();
                    });
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow("导入失败", ex);
                }
            });
            // A new lot starts from the selected one's settings and opening-table columns.
            AddBidCommand = new RelayCommand(sender =>
            {
                // Last throws on an empty list. The delete guard keeps at least one lot.
                var from = SelectedBidInfo ?? 标包信息列表.Last();
                // With two lots, the new one gets 序号 "3". Its 标包编码 and 标包名称 start empty and count
                // as errors until filled in. The rows are new objects, so editing them leaves the
                // source lot unchanged.
                var bid = new BidInfo
                {
                    序号 = (标包信息列表.Count + 1).ToString(),
                    参数设置信息 = new EvaluationSettingInfo
                    {
                        是否接受联合体 = from.参数设置信息.是否接受联合体,
                        报价评审 = from.参数设置信息.报价评审,
                        报价方式 = from.参数设置信息.报价方式,
                        是否专门面向中小企业 = from.参数设置信息.是否专门面向中小企业,
                    },
                    开标一览表 = new ObservableCollection<BidOpening>(from.开标一览表.Select(p => new BidOpening { 序号 = p.序号, 列名称 = p.列名称, 类型 = p.类型 })),
                };
                标包信息列表.Add(bid);
                SelectedBidInfo = bid;
                ServiceManager.UpdateWorkBench();
            });
            // The last lot stays: a tender file has at least one.
            DeleteBidCommand = new RelayCommand(sender =>
            {
                // Selection then moves to the first remaining lot.
                标包信息列表.Remove(SelectedBidInfo);
                SelectedBidInfo = 标包信息列表.FirstOrDefault();
                ServiceManager.UpdateWorkBench();
            }, () => SelectedBidInfo != null && 标包信息列表.Count > 1);
        }

        /// <summary>
        /// One error for each empty project field, lot code or name, row without column name or
        /// type, and for a missing document.
        /// </summary>
        public override int SumErrorCount()
        {
            // Both project fields empty, no document, and one lot with an empty code and two
            // untyped rows gives 2 + 1 + 1 + 2 = 6.
            int number = SumValidateErrors(new List<string> { "项目编号", "项目名称" });
            if (!File.Exists(采购文件)) number += 1;
            foreach (var bid in 标包信息列表)
            {
                if (string.IsNullOrEmpty(bid.标包编码)) number += 1;
                if (string.IsNullOrEmpty(bid.标包名称)) number += 1;
                // A row missing both its column name and its type counts once.
                number += bid.开标一览表.Count(p => string.IsNullOrEmpty(p.列名称) || string.IsNullOrEmpty(p.类型));
            }
            ErrorCount = number;
            return ErrorCount;
        }
    }
}

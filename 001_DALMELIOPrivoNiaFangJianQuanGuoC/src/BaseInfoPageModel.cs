/*
 * Exposes the project, lot, bidder, consortium and project-lead fields of the shared
 * DataModel<Model>.Current instance to a WPF page. Every data property reads and writes straight
 * through to 项目信息 or 投标信息, so the page model keeps only ErrorMsg and SelectItem itself. Setters
 * skip unchanged values by ordinal comparison, then raise change notices, including for the
 * derived visibility, button and command properties that depend on the edited field. Commands add
 * and remove consortium rows and fill a bidder name from the CA lock, either into a consortium row
 * passed as the parameter or into 投标单位名称. SumErrorCount counts validation errors along a path
 * chosen by whether this is a consortium bid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using DALMELIO.Framework;
using DALMELIO.Datas;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Collections;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    public class BaseInfoPageModel : WpfPageModel
    {
        #region 项目名称
        public string 项目名称
        {
            // Reads through DataModel<Model>.Current on every access, so if Current is replaced
            // the getter returns the new model's value.
            get { return DataModel<Model>.Current.项目信息.项目名称; }
            set
            {
                // Ordinal equality makes a repeated assignment write nothing and raise no notice;
                // null compared with null also counts as equal.
                if (string.Equals(项目名称, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.项目信息.项目名称 = value;
                RaisePropertyChanged("项目名称");
            }
        }
        #endregion
        #region 项目编号
        public string 项目编号
        {
            get { return DataModel<Model>.Current.项目信息.项目编号; }
            set
            {
                if (string.Equals(项目编号, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.项目信息.项目编号 = value;
                RaisePropertyChanged("项目编号");
            }
        }
        #endregion
        #region 标段名称
        public string 标段名称
        {
            get { return DataModel<Model>.Current.投标信息.标段名称; }
            set
            {
                if (string.Equals(标段名称, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.标段名称 = value;
                RaisePropertyChanged("标段名称");
            }
        }
        #endregion
        #region 标段编号
        public string 标段编号
        {
            get { return DataModel<Model>.Current.投标信息.标段编号; }
            set
            {
                if (string.Equals(标段编号, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.标段编号 = value;
                RaisePropertyChanged("标段编号");
            }
        }
        #endregion
        #region 投标人联合体标题可见性
        public Visibility 显示联合体选项
        {
            // Visible only when the project's 是否接受联合体投标 is exactly "是" or "接受"; any other text,
            // including null, collapses it. It has no setter and no notice is raised for it in
            // this class, so its value is whatever it is when the binding reads it.
            get { return DataModel<Model>.Current.项目信息.是否接受联合体投标 == "是" || DataModel<Model>.Current.项目信息.是否接受联合体投标 == "接受" ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
        #region 投标人是否联合体
        [Required]
        public string 是否联合体投标
        {
            get { return DataModel<Model>.Current.投标信息.是否联合体投标; }
            set
            {
                if (string.Equals(是否联合体投标, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.是否联合体投标 = value;
                // Both visibility panels derive from this answer, so their notices are raised
                // together with the property's own.
                RaisePropertyChanged("显示非联合体投标内容");
                RaisePropertyChanged("显示联合体投标内容");
                RaisePropertyChanged("是否联合体投标");
            }
        }
        #endregion
        #region 投标人非联合体属性可见性
        public Visibility 显示非联合体投标内容
        {
            // Visible when the project refuses consortium bids ("否" or "不接受") or when this bidder
            // answered "否". Example: project "接受" with bidder "否" gives Visible; project "接受" with
            // bidder "是" gives Collapsed, and 显示联合体投标内容 becomes Visible instead. With any other
            // project text and a null answer, both panels collapse.
            get { return DataModel<Model>.Current.项目信息.是否接受联合体投标 == "否" || DataModel<Model>.Current.项目信息.是否接受联合体投标 == "不接受" || 是否联合体投标 == "否" ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
        #region 投标人单位名称
        [Required(ErrorMsg = "不能为空，请读取CA锁")]
        [MaxLength(200)]
        public string 投标单位名称
        {
            get { return DataModel<Model>.Current.投标信息.投标单位名称; }
            set
            {
                if (string.Equals(投标单位名称, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.投标单位名称 = value;
                // The read-lock button state is computed from this name, so it is notified as
                // well.
                RaisePropertyChanged("投标单位名称读锁按钮是否可用");
                RaisePropertyChanged("投标单位名称");
            }
        }
        public bool 投标单位名称读锁按钮是否可用
        {
            get
            {
                // Enabled only while no name is set; once the lock or the user supplies one it
                // disables, and clearing the name enables it again.
                return string.IsNullOrEmpty(投标单位名称);
            }
        }
        /// <summary>
        /// 单独投标时投标单位的统一社会信用代码（获取官方数据、信用核查按它查询）。
        /// </summary>
        public string 社会统一信用代码
        {
            get { return DataModel<Model>.Current.投标信息.社会统一信用代码; }
            set
            {
                if (string.Equals(社会统一信用代码, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.社会统一信用代码 = value;
                RaisePropertyChanged("社会统一信用代码");
            }
        }
        #endregion
        #region 投标人联合体属性可见性
        public Visibility 显示联合体投标内容
        {
            // Needs both an accepting project ("是" or "接受") and a bidder answer of exactly "是"; it
            // is the counterpart of 显示非联合体投标内容 for accepting projects.
            get { return (DataModel<Model>.Current.项目信息.是否接受联合体投标 == "是" || DataModel<Model>.Current.项目信息.是否接受联合体投标 == "接受") && 是否联合体投标 == "是" ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
        #region 联合体投标人列表
        public ObservableCollection<ConsortiumBid> 联合体列表
        {
            get { return DataModel<Model>.Current.投标信息.联合体列表; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check and
                // assigning the same collection again is skipped.
                if (object.Equals(联合体列表, value)) return;

                DataModel<Model>.Current.投标信息.联合体列表 = value;
                // Notices go out for everything tied to the list; AddCommand and DelCommand build
                // a new command on each read, so a rebinding gets fresh command objects.
                RaisePropertyChanged("模板生成联合体名称");
                RaisePropertyChanged("AddCommand");
                RaisePropertyChanged("DelCommand");
                RaisePropertyChanged("联合体列表");
            }
        }
        #endregion
        #region 投标人联合体名称
        [MaxLength(2000)]
        [Required]
        public string 联合体名称
        {
            get { return DataModel<Model>.Current.投标信息.联合体名称; }
            set
            {
                if (string.Equals(联合体名称, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.联合体名称 = value;
                RaisePropertyChanged("联合体名称");
            }
        }
        private string 模板生成联合体名称
        {
            get
            {
                // Joins each row with a non-empty 单位名称 as "角色：单位名称", separated by full-width
                // semicolons. Example: rows (成员, A), (成员, "") and (成员, B) give "成员：A；成员：B". An
                // empty list yields an empty string.
                return string.Join("；", 联合体列表.Where(p => !string.IsNullOrEmpty(p.单位名称)).Select(p => string.Format("{0}：{1}", p.角色, p.单位名称)));
            }
        }
        public ObservableCollection<PriceItem> 报价明细设置表
        {
            // Read-only pass-through to the model's price table; SumErrorCount iterates it, so it
            // must be non-null when errors are counted.
            get { return DataModel<Model>.Current.报价明细设置表; }
        }
        #endregion
        #region 投标人项目负责人姓名
        [Required]
        [MaxLength(100)]
        public string 负责人姓名
        {
            get { return DataModel<Model>.Current.投标信息.负责人姓名; }
            set
            {
                if (string.Equals(负责人姓名, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.负责人姓名 = value;
                RaisePropertyChanged("负责人姓名");
            }
        }
        #endregion
        #region 投标人项目负责人证书编号
        [MaxLength(50)]
        [Required]
        public string 负责人证书编号
        {
            get { return DataModel<Model>.Current.投标信息.负责人证书编号; }
            set
            {
                if (string.Equals(负责人证书编号, value, StringComparison.Ordinal)) return;

                DataModel<Model>.Current.投标信息.负责人证书编号 = value;
                RaisePropertyChanged("负责人证书编号");
            }
        }
        #endregion
        #region 错误信息
        /// <summary>
        /// Holds the duplicate-name message written by SumErrorCount; it lives on the page model,
        /// not in the data model.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _ErrorMsg;

        public string ErrorMsg
        {
            get { return _ErrorMsg; }
            set
            {
                if (string.Equals(_ErrorMsg, value, StringComparison.Ordinal)) return;

                _ErrorMsg = value;

                RaisePropertyChanged("ErrorMsg");
            }
        }
        #endregion
        #region 选择存储的联合体实例
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ConsortiumBid _SelectItem;
        /// <summary>
        /// Row selected in the consortium grid; DelCommand acts on it and its can-execute test
        /// reads it, hence the DelCommand notice.
        /// </summary>
        public ConsortiumBid SelectItem
        {
            get { return _SelectItem; }
            set
            {
                if (object.Equals(_SelectItem, value)) return;
                _SelectItem = value;
                RaisePropertyChanged("DelCommand");
                RaisePropertyChanged("SelectItem");
            }
        }
        #endregion
        #region 添加联合体命令
        public ICommand AddCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property, and its can-execute
                // always returns true.
                return new RelayCommand(f =>
                {
                    try
                    {
                        // New rows are members with an empty name and RowEdit false; RowDelete
                        // keeps whatever value ConsortiumBid starts with.
                        联合体列表.Add(new ConsortiumBid
                        {
                            角色 = "成员",
                            单位名称 = "",
                            RowEdit = false
                        });
                        // Called after both adding and removing, so whatever it derives from the
                        // rows is refreshed each time the list changes.
                        联合体列表.UpdateRowNum("");
                    }
                    catch (Exception ex)
                    {
                        "添加失败".LogAndShow(ex);
                    }
                }, () =>
                {
                    return true;
                });
            }
        }
        #endregion
        #region 删除联合体命令
        public ICommand DelCommand
        {
            get
            {
                return new RelayCommand(f =>
                {
                    try
                    {
                        // Three guards run in order: a selection must exist, the row must allow
                        // deletion, and the user must confirm; the first two show a warning and
                        // stop.
                        if (SelectItem == null)
                        {
                            "请选择删除数据！".ShowWarningInfo();
                            return;
                        }
                        if (!SelectItem.RowDelete)
                        {
                            "此项数据不允许删除！".ShowWarningInfo();
                            return;
                        }
                        if (GMessageHelper.Question("确定删除吗？"))
                        {
                            联合体列表.Remove(SelectItem);
                            联合体列表.UpdateRowNum("");
                            // Clearing the selection raises the DelCommand notice again, so the
                            // delete button's can-execute test reruns with no selection.
                            SelectItem = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogAndShow();
                    }
                }, () =>
                {
                    // Mirrors the first two guards, so a bound button is disabled whenever they
                    // would stop the action.
                    return SelectItem != null && SelectItem.RowDelete;
                });
            }
        }
        #endregion
        #region 读取投标人命令
        public ICommand ReadBidderCommand
        {
            get
            {
                return new RelayCommand(f =>
                {
                    try
                    {
                        string 单位名称 = "";
                        // In debug mode a fixed test name replaces the CA lock read.
                        if (ServiceManager.IsDebug)
                        {
                            单位名称 = "测试投标人名称";
                        }
                        else
                        {
                            try
                            {
                                单位名称 = GIssuance.Security.CA锁内企业名称;
                            }
                            catch (Exception ex)
                            {
                                // Only this HResult becomes the certificate-not-registered
                                // message; any other exception from the lock read is caught here,
                                // leaving 单位名称 empty so the check below reports a missing lock.
                                if (ex.HResult == -2146232800)
                                {
                                    throw new Exception("证书未注册到系统中，请确认已安装CA驱动并接入CA锁。");
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(单位名称))
                            throw new Exception("请插入正确的锁，重新获取信息！");
                        // With a command parameter the name goes into that consortium row; without
                        // one it fills 投标单位名称, whose setter also updates the read-lock button.
                        if (f != null)
                        {
                            (f as ConsortiumBid).单位名称 = 单位名称;
                        }
                        else
                        {
                            投标单位名称 = 单位名称;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogAndShow();
                    }
                }, () =>
               {
                   return true;
               });
            }
        }
        #endregion
        #region 计数错误条数
        /// <summary>
        /// For a consortium bid it sums the 单位名称 errors of every row and adds one if any non-empty
        /// name appears twice; otherwise it validates 投标单位名称 on this object. Either way it then
        /// adds the 列内容 errors of every price item and the errors of 负责人姓名 and 负责人证书编号.
        /// </summary>
        public override int SumErrorCount()
        {
            int errorCount = 0;
            if (是否联合体投标 == "是")
            {
                foreach (var r in 联合体列表)
                {
                    errorCount += r.SumValidateErrors(new List<string> { "单位名称" });
                }

                // Reset first so a duplicate that was corrected stops counting on the next pass;
                // the non-consortium branch leaves ErrorMsg at its last value.
                ErrorMsg = "";
                // Keeps groups of two or more with a non-empty key, so empty names never count as
                // duplicates. Example: names A, A, "", "" give one group (A), and only one error
                // is added however many duplicates exist.
                IEnumerable<IGrouping<string, ConsortiumBid>> query = 联合体列表.GroupBy(p => p.单位名称).Where(g => g.Count() > 1 && !string.IsNullOrEmpty(g.Key));
                if (query.Count() > 0)
                    ErrorMsg = "单位名称不能重复，请修改";
                if (!string.IsNullOrEmpty(ErrorMsg))
                    errorCount += 1;
            }
            else
            {
                errorCount += this.SumValidateErrors(new List<string> { "投标单位名称" });
            }

            foreach (var r in 报价明细设置表)
            {
                errorCount += r.SumValidateErrors(new List<string> { "列内容" });
            }
            errorCount += this.SumValidateErrors(new List<string> { "负责人姓名", "负责人证书编号" });
            return errorCount;
        }
        #endregion

        /// <summary>
        /// Exceptions from the base change handling are logged through ServiceManager.LogError and
        /// not rethrown, so they do not reach the caller.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(sender, e);
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }

    }
}

using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 全国公共资源交易平台信用信息窗口
    /// </summary>
    public class CreditInfoPageModel : WpfPageModel
    {
        public ObservableCollection<CreditInfo> 信用信息 { get; private set; }
        public string ErrorMsg { get; private set; }

        public CreditInfoPageModel()
        {
            // Any query exception leaves an empty list and a message in ErrorMsg instead of
            // failing construction.
            try { 信用信息 = CompanyInfoHelper.QueryCredits(); }
            catch (System.Exception ex)
            {
                信用信息 = new ObservableCollection<CreditInfo>();
                ErrorMsg = "获取全国公共资源交易平台信息失败：" + ex.Message;
            }
        }

        public override int SumErrorCount() => 0;
    }

    /// <summary>
    /// 企业库选择窗口：勾选资质、营业执照、信用手册，确定后写入选择列表
    /// </summary>
    public class SelectQYKPageModel : WpfPageModel
    {
        /// <summary>
        /// Read from DataModel&lt;Model&gt;.Current on each access, never a snapshot.
        /// </summary>
        public ObservableCollection<G企业资质> 企业资质列表 => DataModel<Model>.Current.企业资质列表;
        public ObservableCollection<G营业执照> 营业执照列表 => DataModel<Model>.Current.营业执照列表;
        public ObservableCollection<G企业信用管理档案> 企业信用管理档案列表 => DataModel<Model>.Current.企业信用管理档案列表;

        public ICommand OKCommand => new RelayCommand(f => Save());

        public void Save()
        {
            var model = DataModel<Model>.Current;
            // Each selection is replaced, not merged, with the keys of items whose 是否选择 is set, in
            // list order.
            model.企业资质列表选择 = new ObservableCollection<string>(企业资质列表.Where(p => p.是否选择).Select(p => p.证书编号));
            model.营业执照列表选择 = new ObservableCollection<string>(营业执照列表.Where(p => p.是否选择).Select(p => p.统一社会信用代码));
            model.企业信用管理档案列表选择 = new ObservableCollection<string>(企业信用管理档案列表.Where(p => p.是否选择).Select(p => p.档案编号));
            // Raised once, after all three lists are set.
            model.RaiseFileChanged();
        }

        public override int SumErrorCount() => 0;
    }
}

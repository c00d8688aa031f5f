namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 基本信息页（BaseInfoPageModel的视图）
    /// </summary>
    public partial class BaseInfoPage : DALMELIO.Framework.Page
    {
        public BaseInfoPage()
        {
            // Builds the XAML-declared elements; named controls exist only after this call.
            InitializeComponent();
        }
    }
}

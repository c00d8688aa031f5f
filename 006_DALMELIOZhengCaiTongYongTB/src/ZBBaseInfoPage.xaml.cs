namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// View of ZBBaseInfoPageModel (found by ViewLocator from the model's name).
    /// </summary>
    public partial class ZBBaseInfoPage : DALMELIO.Framework.Page
    {
        public ZBBaseInfoPage()
        {
            InitializeComponent();
        }
    }
}

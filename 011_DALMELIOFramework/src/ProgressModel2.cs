/*
 * Variant whose MsgTime stays a fixed wait text because it detaches the Percent handler the base
 * attached.
 */
namespace DALMELIO.Framework
{
    /// <summary>
    /// 进度显示模型
    /// </summary>
    public class ProgressModel2 : ProgressModel
    {
        public ProgressModel2()
        {
            PropertyChanged -= ProgressModel_PropertyChanged;
            MsgTime = "请稍等";
        }
    }
}

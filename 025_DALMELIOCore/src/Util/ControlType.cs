namespace DALMELIO.Core.Util
{
    /// <summary>
    /// 控件类型，主要用于生成表格
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// None is 0, so an unset value reads as None. New members belong at the end to keep stored
        /// values.
        /// </summary>
        None,
        /// <summary>
        /// 文本类型
        /// </summary>
        Text,
        /// <summary>
        /// 复选框类型
        /// </summary>
        Radio,
        /// <summary>
        /// 下拉选择器类型
        /// </summary>
        Combox,
        /// <summary>
        /// 输入框类型
        /// </summary>
        Input,
        /// <summary>
        /// 日期类型
        /// </summary>
        DateTime,
        /// <summary>
        /// 单输入框类型
        /// </summary>
        OneInput,
        /// <summary>
        /// 双输入框类型
        /// </summary>
        TwoInput,
        /// <summary>
        /// 三输入框类型
        /// </summary>
        ThreeInput,
        /// <summary>
        /// 四输入框类型
        /// </summary>
        FourInput,
        /// <summary>
        /// 大输入框类型
        /// </summary>
        AreaInput,
        /// <summary>
        /// 列表类型
        /// </summary>
        ListBox,
        /// <summary>
        /// 可填行(综合信息、投标单位情况（列表行）)
        /// </summary>
        List,
        /// <summary>
        /// 软填行(营销及售后服务承诺)
        /// </summary>
        Table,
        /// <summary>
        /// 联合下拉
        /// </summary>
        DropDown,
    }
}

/*
 * Shows a list of records, built either from a dynamic response object or from an XML node, and
 * copies the chosen record's values into other data models. Both constructors read the setting at
 * "设置/专业", reduce it to a type, skip records whose type or review mode doesn't fit, and bind the
 * rest as the DataContext. Checking a radio button stores the selected ResultInfo in
 * curSelectedInfo and records its nDateTime. Button_Click then needs that selection: it walks the
 * SynDataPaths items of "获取报建信息", copies properties by name into each target model, and reloads
 * the work bench.
 */
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Extension.Ixsatia.WorkPad
{
    /// <summary>
    /// InterfaceParas.xaml 的交互逻辑
    /// </summary>
    public partial class InterfaceParas : UserControl
    {
        /// <summary>
        /// Set only by RadioButtonchecked_Checked; Button_Click refuses to copy anything while it
        /// is still null.
        /// </summary>
        ResultInfo curSelectedInfo = null;
        public InterfaceParas(dynamic responses)
        {
            string type = "";
            var bidtype = new DataModel("设置/专业").GetValue("Value").ToString();
            // Maps the setting to a filter: "施工" and "自定义（有清单）" give "施工", "监理" gives "监理", and
            // "自定义（无清单）" or "资格预审" give "全专业". Any other value leaves type empty, so no bid-type
            // filter applies.
            switch (bidtype)
            {
                case "施工":
                case "自定义（有清单）":
                    type = "施工";
                    break;
                case "监理":
                    type = "监理";
                    break;
                case "自定义（无清单）":
                case "资格预审":
                    type = "全专业";
                    break;
            }
            List<ResultInfo> infos = new List<ResultInfo>();
            ResultInfo info = null;
            foreach (dynamic dynamicInfo in responses.list)
            {
                // For "施工" or "监理", only entries whose bidType equals that type are kept.
                // Otherwise, when the setting is exactly "资格预审", entries marked "资格后审" are
                // dropped. For example, with the setting "自定义（有清单）" an entry whose bidType is "监理"
                // is skipped.
                if (type == "施工" || type == "监理")
                {
                    if (type != dynamicInfo.bidType)
                        continue;
                }
                else if (bidtype == "资格预审" && dynamicInfo.qualificationReview == "资格后审")
                {
                    continue;
                }
                info = new ResultInfo()
                {
                    projectName = dynamicInfo.projectName,
                    projectCode = dynamicInfo.projectCode,
                    bidName = dynamicInfo.bidName,
                    bidCode = dynamicInfo.bidCode,
                    bidType = dynamicInfo.bidType,
                    tenderee = dynamicInfo.tenderee,
                    tendereeAddress = dynamicInfo.tendereeAddress,
                    tendereeContact = dynamicInfo.tendereeContact,
                    tendereeContactPhone = dynamicInfo.tendereeContactPhone,
                    agency = dynamicInfo.agency,
                    agencyAddress = dynamicInfo.agencyAddress,
                    agencyContact = dynamicInfo.agencyContact,
                    agencyContactPhone = dynamicInfo.agencyContactPhone,
                    tenderMode = dynamicInfo.tenderMode,
                    qualificationReview = dynamicInfo.qualificationReview,
                    winnerCount = dynamicInfo.winnerCount,
                    evaluationSeparation = dynamicInfo.evaluationSeparation,
                    calibrationMethod = dynamicInfo.calibrationMethod,
                };
                // The response carries no fetch time, so each entry is stamped with the current
                // local time in yyyy-MM-dd HH:mm:ss form.
                info.nDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                infos.Add(info);
            }
            // The filtered list, possibly empty, becomes the DataContext before the XAML is
            // loaded.
            this.DataContext = infos;
            InitializeComponent();
        }
        /// <summary>
        /// Filters exactly like the dynamic constructor, but rows come from each 标段信息/标段明细 child.
        /// Bid name, code, type, calibration method and winner count are attributes of that child,
        /// while project, tenderee, agency and review fields are read from node itself and so are
        /// shared by every row.
        /// </summary>
        public InterfaceParas(XmlNode node)
        {
            string type = "";
            var bidtype = new DataModel("设置/专业").GetValue("Value").ToString();
            switch (bidtype)
            {
                case "施工":
                case "自定义（有清单）":
                    type = "施工";
                    break;
                case "监理":
                    type = "监理";
                    break;
                case "自定义（无清单）":
                case "资格预审":
                    type = "全专业";
                    break;
            }
            List<ResultInfo> infos = new List<ResultInfo>();
            ResultInfo info = null;
            foreach (XmlNode dynamicInfo in node.SelectNodes("标段信息/标段明细"))
            {
                // The 资格后审 test reads 资审方式 from node rather than from the child, so under "资格预审"
                // it drops either every row or none.
                if (type == "施工" || type == "监理")
                {
                    if (type != dynamicInfo.GetSafeAttributeValue("标段类型"))
                        continue;
                }
                else if (bidtype == "资格预审" && node.SelectSingleNode("资审方式")?.InnerText == "资格后审")
                {
                    continue;
                }
                info = new ResultInfo();
                // The ?.InnerText leaves a field null when its element is absent.
                info.projectName = node.SelectSingleNode("项目名称")?.InnerText;
                info.projectCode = node.SelectSingleNode("项目编号")?.InnerText;
                info.bidName = dynamicInfo.GetSafeAttributeValue("标段名称");
                info.bidCode = dynamicInfo.GetSafeAttributeValue("标段编号");
                info.bidType = dynamicInfo.GetSafeAttributeValue("标段类型");

                info.tenderee = node.SelectSingleNode("招标人名称")?.InnerText;
                info.tendereeAddress = node.SelectSingleNode("招标人地址")?.InnerText;
                info.tendereeContact = node.SelectSingleNode("招标人联系人")?.InnerText;
                info.tendereeContactPhone = node.SelectSingleNode("招标人联系电话")?.InnerText;

                info.agency = node.SelectSingleNode("招标代理名称")?.InnerText;
                info.agencyAddress = node.SelectSingleNode("招标代理地址")?.InnerText;
                info.agencyContact = node.SelectSingleNode("招标代理联系人")?.InnerText;
                info.agencyContactPhone = node.SelectSingleNode("招标代理联系电话")?.InnerText;

                info.tenderMode = node.SelectSingleNode("招标方式")?.InnerText;
                info.qualificationReview = node.SelectSingleNode("资审方式")?.InnerText;
                info.evaluationSeparation = node.SelectSingleNode("是否评定分离")?.InnerText;
                info.calibrationMethod = dynamicInfo.GetSafeAttributeValue("定标方法");
                info.winnerCount = dynamicInfo.GetSafeAttributeValue("推荐中标候选人数量");
                // A 获取时间 that is present and non-empty is kept as the row's time; otherwise the
                // current time is used, in the same format as the other constructor.
                if (node.SelectSingleNode("获取时间") == null || string.IsNullOrEmpty(node.SelectSingleNode("获取时间").InnerText))
                {
                    info.nDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    info.nDateTime = node.SelectSingleNode("获取时间").InnerText;
                }
                infos.Add(info);
            }
            this.DataContext = infos;
            InitializeComponent();
        }
        private void RadioButtonchecked_Checked(object sender, RoutedEventArgs e)
        {
            // Takes the row now selected in ParaInfos and saves its nDateTime as 数据产生时间 on 获取报建信息,
            // so that time is recorded as soon as a choice is made.
            curSelectedInfo = ParaInfos.SelectedValue as ResultInfo;
            new DataModel("获取报建信息").SetValue("数据产生时间", curSelectedInfo.nDateTime);
        }
        /// <summary>
        /// Row type bound to the list. Button_Click looks up its properties by name through
        /// reflection, so renaming a property breaks any ValueNodes entry that names it.
        /// </summary>
        public class ResultInfo
        {
            public string projectCode { get; set; }
            public string projectName { get; set; }
            public string bidName { get; set; }
            public string bidCode { get; set; }
            public string bidType { get; set; }
            public string tenderee { get; set; }
            public string tendereeAddress { get; set; }
            public string tendereeContact { get; set; }
            public string tendereeContactPhone { get; set; }
            public string agency { get; set; }
            public string agencyAddress { get; set; }
            public string agencyContact { get; set; }
            public string agencyContactPhone { get; set; }
            public string tenderMode { get; set; }
            public string qualificationReview { get; set; }
            public string winnerCount { get; set; }
            public string evaluationSeparation { get; set; }
            public string calibrationMethod { get; set; }
            public string nDateTime { get; set; }
        }

        /// <summary>
        /// Copies the selected row into the models listed by the SynDataPaths/Item entries; each
        /// entry gives a ModelPath and a ValueNodes string.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (curSelectedInfo != null)
            {
                try
                {
                    DataModel model1 = new DataModel("获取报建信息");
                    foreach (XmlNode xmlNode in model1.Node.SelectNodes("SynDataPaths/Item"))
                    {
                        DataModel model = new DataModel(xmlNode.GetSafeAttributeValue("ModelPath"));
                        var valuseNodes = xmlNode.GetSafeAttributeValue("ValueNodes");
                        // ValueNodes is a comma-separated list of path:property:flag triples. For
                        // example, "项目名称:projectName:Required" writes curSelectedInfo.projectName
                        // to path 项目名称 and demands that it be non-empty. A triple with fewer than
                        // three parts, or a property name ResultInfo lacks, throws and ends in the
                        // catch below.
                        foreach (var valuseNode in valuseNodes.Split(','))
                        {
                            var valuseNodeItem = valuseNode.Split(':');
                            var path = valuseNodeItem[0];
                            var originalValueNode = valuseNodeItem[1];
                            var isRequired = valuseNodeItem[2] == "Required";
                            // Empty or null text is never written; it only goes to the required
                            // check below.
                            string value = curSelectedInfo.GetType().GetProperty(originalValueNode).GetValue(curSelectedInfo, null).ToSafeString();
                            if (!string.IsNullOrEmpty(value))
                            {
                                // For 标段类型 and 项目类型, the control whose Path is that path is hidden
                                // and the one whose Template equals it is shown. In every case the
                                // target element is made read-only before the value is set.
                                if (path == "标段类型" || path == "项目类型")
                                {
                                    (model.Node.SelectSingleNode($"Extension/Controls/Control[@Path='{path}']") as System.Xml.XmlElement).SetAttribute("Visible", false.ToString());
                                    (model.Node.SelectSingleNode($"Extension/Controls/Control[@Template='{path}']") as System.Xml.XmlElement).SetAttribute("Visible", true.ToString());
                                }
                                (model.Node.SelectSingleNode(path) as System.Xml.XmlElement).SetAttribute("Editable", false.ToString());
                                model.SetValue(path, value);
                            }
                            else
                            {
                                // A missing required value warns and returns at once: values
                                // already written stay, remaining items are skipped, and IsGetInfo
                                // is not set.
                                if (isRequired)
                                {
                                    MessageInfo.ShowWarningInfo(path + "不能为空");
                                    return;
                                }
                            }
                        }
                    }
                    // Reached only when every item completed; marks the info as fetched and
                    // reloads the work bench.
                    new DataModel("获取报建信息").SetValue("IsGetInfo", true.ToString());
                    GEB7ServiceManager.WorkBenchService.Load();
                }
                catch (Exception ex)
                {
                    // Any exception, such as a target element or control the XPath doesn't find,
                    // is only logged with its message; no warning reaches the user.
                    GEB7Logger.Error("InterfaceParas_同步报建信息到基本信息:" + ex.Message);
                }
            }
            else
            {
                // Nothing has been selected yet, so no model is touched.
                MessageInfo.ShowWarningInfo("请先选择报建信息");
            }
        }
    }
}

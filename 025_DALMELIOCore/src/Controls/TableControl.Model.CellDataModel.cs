/*
 * Models one table cell as a dynamic data object over an XML element and reacts to each write that
 * reaches it through a property binding. A cell holds weak references to its row and to that row's
 * table Model. TrySetMember does its work in this order: it checks the column's Unique rule
 * against the table, records the change into the last answer list entry, and writes the value
 * through the base class, emptying non-numeric input for Number cells. It then copies linked
 * values to sibling and ancestor nodes and asks the row to validate. The read-only properties take
 * alignment, editability, watermark and change highlighting from the cell's own attributes, and
 * fall back to the column's definition under the table's Controls/Header extension node.
 */
using System;
using System.Linq;
using DALMELIO.Core.ViewModels;
using System.Xml;
using System.Dynamic;
using System.Windows;
using Wmhelp.XPath2;
using DALMELIO.Core.Controls.MessageBox;
using System.Windows.Controls;
using DALMELIO.Core.Util;
using DALMELIO.Core.Commanding;

namespace DALMELIO.Core.Controls
{
    public partial class TableControl
    {
        public partial class Model
        {
            //描述 单元格数据对象
            public class CellDataModel : DataModel
            {
                /// <summary>
                /// Both references are weak, so a cell does not keep its row or table alive. Every
                /// use reads Target, which is null once the referenced object has been collected.
                /// </summary>
                private WeakReference _parentRow;
                private WeakReference _parentTable;

                /// <summary>
                /// Converts the cell to the text of its Value attribute, so a cell shown as a
                /// string displays its value.
                /// </summary>
                public override string ToString()
                {
                    return this.GetValue("Value").ToSafeString();
                }

                /// <summary>
                /// The table reference is copied from the row's own _parent when the cell is built.
                /// This means parent must point to a live RowDataModel, otherwise the cast yields
                /// null and reading _parent throws.
                /// </summary>
                public CellDataModel(WeakReference parent, string path = null)
                    : base(path)
                {
                    _parentRow = parent;
                    _parentTable = (parent.Target as RowDataModel)._parent;
                }

                /// <summary>
                /// Runs for each dynamic property write on the cell, and its order of steps
                /// matters. The uniqueness check can throw before anything is stored. The answer
                /// list record is made from the old value before the base write replaces it. Row
                /// validation runs near the end, so it sees both the new value and any values the
                /// ChangePara block pushed into sibling cells.
                /// </summary>
                public override bool TrySetMember(SetMemberBinder binder, object value)
                {
                    // Carries the result of the base write back to the caller. The Number fallback
                    // branch reports true even though it stores an empty string instead of the
                    // input.
                    bool bsetsuccess = false;
                    // Table-level checks only run while the table is alive and is a Model; without
                    // it, they are skipped and the write goes ahead.
                    if (this._parentTable.Target is Model)
                    {
                        // A cell whose name contains 分值 while its row has Item children writes its
                        // current Value back onto itself. It then returns without storing the
                        // incoming value, so that score cannot be typed over while child rows
                        // exist.
                        var model = this._parentTable.Target as Model;
                        //有子项时分值不直接赋值
                        if (this.NodeName.Contains("分值") && this.Node.ParentNode.SelectNodes("Item").Count > 0)
                        {
                            (this.Node as XmlElement).SetAttribute("Value", this.Node.GetValue("Value"));
                            // Returning here skips the change record, the linked updates and
                            // validation for this write.
                            return true;
                        }
                        //是否设置了唯一，是否值不能为空
                        bool unique = new DataModel(model.Node.GetExtensionNode("Controls/Header/" + this.NodeName)).GetValue("Unique").ToSafeBoolean(false);
                        // Unique is read from the column's header definition
                        // (Controls/Header/<cell name>) and defaults to false. Empty values are
                        // not checked, so several rows may leave a unique column blank.
                        if (unique && !string.IsNullOrEmpty(value.ToSafeString()))
                        {
                            // Looks for a row Item whose same-named cell already holds this Value,
                            // with the text placed into the XPath attribute literal.
                            var xmlNode = model.Node.SelectSingleNode("Item/" + this.NodeName + "[@Value='" + value.ToSafeString() + "']");
                            // Finding the cell itself does not count as a duplicate. On a real
                            // clash the cell is cleared and flagged Validated=False, the table's
                            // ErrorCount is written as "0", and the thrown exception ends the
                            // write with the column name in its message.
                            if (xmlNode != null && xmlNode != this.Node)
                            {
                                (this.Node as XmlElement).SetAttribute("Value", string.Empty);
                                (this.Node as XmlElement).SetAttribute("Validated", Boolean.FalseString);
                                new DataModel(model.Node).SetValue("ErrorCount", "0", true);
                                throw new ArgumentException(this.NodeName + "不能重复！");
                            }
                        }
                    }
                    // parentNode is the cell's own node here, not its parent. A cell without a
                    // node skips the change record and the linked updates and only does the base
                    // write.
                    var parentNode = this.Node;
                    if (parentNode != null)
                    {
                        // The old value has to be read before any write, because
                        // AddChangeToAnswerList keeps it as the original content. The row number
                        // comes from the row's visible numbering, and type 0 records a
                        // modification.
                        string oldValue = this.Node.GetValue("Value");
                        AddChangeToAnswerList(this.Node, oldValue, value.ToSafeString(), (_parentRow.Target as RowDataModel).Index, 0);
                        // A changed value resets 文件是否已转换 on the 签章 node to False.
                        if (!oldValue.Equals(value))
                        {
                            new DataModel("签章").SetValue("文件是否已转换", Boolean.FalseString, true);
                        }
                        //如果Item的内核DataType为Number
                        if (this.Node.GetValue("DataType") == "Number")
                        {
                            //检查是否为数字类型，如果不是数字类型而是字符串则值设置为空
                            double num = 0;
                            // For DataType Number the input must parse as a double under the
                            // current culture. Text that does not parse is stored as an empty
                            // string: for example "12.5" is written through the base class, while
                            // "abc" becomes "".
                            if(double.TryParse(value.ToSafeString(),out num))
                            {
                                bsetsuccess = base.TrySetMember(binder, value);
                            }
                            else
                            {
                                // The empty value goes through SetValue under the binder's name
                                // rather than base.TrySetMember, and the method still reports
                                // success.
                                SetValue(binder.Name, "", true);
                                bsetsuccess = true;
                            }
                        }
                        else
                        {
                            bsetsuccess = base.TrySetMember(binder, value);
                        }

                        //工商投标函格式
                        if (this.Node.ParentNode.ParentNode.Name == "Item")
                        {
                            // When the row is itself a child of an Item, the parent row's
                            // same-named value is read and set again on that parent. The parent
                            // row is then validated against the Validated/Content rules of the
                            // node that holds the parent row.
                            var dm = new DataModel(this.Node.ParentNode.ParentNode);
                            dm.SetValue(this.Node.Name, this.Node.ParentNode.ParentNode.GetValue(this.Node.Name), false);
                            (_parentRow.Target as RowDataModel).ValidatedContent(this.Node.ParentNode.ParentNode);
                        }

                        // ValueChanged makes FontWeight and Foreground return highlight values
                        // instead of their defaults. The highlight values are copied here from the
                        // node's own attributes.
                        this.SetValue("ValueChanged", true, false);
                        this.SetValue("ValueChangedFontWeight", this.Node.GetValue("ValueChangedFontWeight"), true);
                        this.SetValue("ValueChangedForeground", this.Node.GetValue("ValueChangedForeground"), true);
                    }
                    else
                    {
                        // Without a node, only the base write happens; the linked updates below
                        // still run.
                        bsetsuccess = base.TrySetMember(binder, value);
                    }

                    #region 设置投标文件修改对象

                    // ChangeFlag marks cells whose edits also reach the review-step structure. The
                    // table's IsChanged is raised when its node carries that attribute. The Flag
                    // of the table's parent then selects the matching 评审步骤 three levels above the
                    // table node.
                    if (this.Node.Attributes["ChangeFlag"] != null)
                    {
                        var model = _parentTable.Target as DataModel;
                        if (model.Node != null && (model.Node as XmlElement).HasAttribute("IsChanged"))
                        {
                            model.SetValue("IsChanged", Boolean.TrueString, true);
                        }
                        //更新流程

                        string flag = model.Node.ParentNode.GetValue("Flag");
                        // reviewStepNode is null when no step carries this Flag, and in that case
                        // the Visible sync below is skipped.
                        XmlNode reviewStepNode = model.Node.ParentNode.ParentNode.ParentNode.SelectSingleNode("评审步骤[@Flag='" + flag + "']");

                        //模型内存节点更改
                        if (this.NodeName.Equals("是否参加评审"))
                        {
                            // For 是否参加评审, the row's own Value mirrors the cell. In the step's
                            // first child, the first Controls entry with the row's GUID gets
                            // Visible set to that value; break stops after that first match.
                            var val = this.Node.GetValue("Value");
                            var itemLatestOrder = this.Node.ParentNode.GetValue("GUID");
                            new DataModel(this.Node.ParentNode).SetValue("Value", this.Node.GetValue("Value"), false);
                            if (reviewStepNode != null)
                            {
                                foreach (XmlNode node in reviewStepNode.ChildNodes[0].SelectSingleNode("Controls").ChildNodes)
                                {
                                    if (node.GetValue("GUID") == itemLatestOrder)
                                    {
                                        new DataModel(node).SetValue("Visible", val, false);
                                        new DataModel(this.Node.SelectSingleNode(path)).SetValue("Visible", val, false);
                                        break;
                                    }
                                }
                            }

                        }
                    }
                    
                    #endregion

                    #region 处理给其他节点赋值操作 如评审办法中的适用范围 必须满足任一条款与其他条款关联赋值
                    // ChangePara has the form "name:value;targets", where each target is
                    // "node:valueIfMatch:valueOtherwise" and several targets are joined with '+'.
                    // Only the part after the first ':' of the condition is compared with the new
                    // value. A target written as "node@attr" sets attr on the node found under the
                    // row. Otherwise SetValue is called on that node with the node's own name.
                    // Example: "x:True;A:1:0+B@Visible:True:False" with value "True" writes 1 to A
                    // and True to B's Visible; any other value writes 0 and False.
                    if (this.Node.Attributes["ChangePara"] != null)
                    {
                        string[] NodeInfos = this.Node.GetValue("ChangePara").Split(new char[] { ';' });
                        string[] ConditionInfo = NodeInfos[0].Split(new char[] { ':' });
                        string[] SetValueInfo = NodeInfos[1].Split(new char[] { ':' });
                        // When '+' is present, every listed target is updated. Without it, only
                        // the single target in the second part is used.
                        if (NodeInfos[1].Contains("+"))
                        {
                            string[] ChangeNodes = NodeInfos[1].Split(new char[] { '+' });
                            foreach (string item in ChangeNodes)
                            {
                                SetValueInfo = item.Split(new char[] { ':' });
                                // The condition does not depend on the target, so each target in
                                // one write takes the same branch.
                                if (value.Equals(ConditionInfo[1]))
                                {
                                    if (SetValueInfo[0].Contains("@"))
                                    {
                                        string[] subNodeInfo = SetValueInfo[0].Split(new char[] { '@' });
                                        new DataModel(this.Node.ParentNode.SelectSingleNode(subNodeInfo[0])).SetValue(subNodeInfo[1], SetValueInfo[1], true);
                                    }
                                    else
                                    {
                                        new DataModel(this.Node.ParentNode.SelectSingleNode(SetValueInfo[0])).SetValue(SetValueInfo[0], SetValueInfo[1], true);
                                    }
                                }
                                else
                                {
                                    if (SetValueInfo[0].Contains("@"))
                                    {
                                        string[] subNodeInfo = SetValueInfo[0].Split(new char[] { '@' });
                                        new DataModel(this.Node.ParentNode.SelectSingleNode(subNodeInfo[0])).SetValue(subNodeInfo[1], SetValueInfo[2], true);
                                    }
                                    else
                                    {
                                        new DataModel(this.Node.ParentNode.SelectSingleNode(SetValueInfo[0])).SetValue(SetValueInfo[0], SetValueInfo[2], true);
                                    }
                                }
                            }
                        }
                        else if (value.Equals(ConditionInfo[1]))
                        {
                            // Single target: index 1 is written when the value matches the
                            // condition, and index 2 otherwise, in the same way as the loop above.
                            if (SetValueInfo[0].Contains("@"))
                            {
                                string[] subNodeInfo = SetValueInfo[0].Split(new char[] { '@' });
                                new DataModel(this.Node.ParentNode.SelectSingleNode(subNodeInfo[0])).SetValue(subNodeInfo[1], SetValueInfo[1], true);
                            }
                            else
                            {
                                new DataModel(this.Node.ParentNode.SelectSingleNode(SetValueInfo[0])).SetValue(SetValueInfo[0], SetValueInfo[1], true);
                            }
                        }
                        else
                        {
                            if (SetValueInfo[0].Contains("@"))
                            {
                                string[] subNodeInfo = SetValueInfo[0].Split(new char[] { '@' });
                                new DataModel(this.Node.ParentNode.SelectSingleNode(subNodeInfo[0])).SetValue(subNodeInfo[1], SetValueInfo[2], true);
                            }
                            else
                            {
                                new DataModel(this.Node.ParentNode.SelectSingleNode(SetValueInfo[0])).SetValue(SetValueInfo[0], SetValueInfo[2], true);
                            }
                        }
                    }
                    
                    #endregion


                    //验证内容
                    if (parentNode != null)
                    {
                        // Row validation runs after the write and all linked updates, and only
                        // when the cell has a node and its row is still alive.
                        if (this._parentRow.Target is RowDataModel)
                            (_parentRow.Target as RowDataModel).ValidatedContent();
                    }

                    // The table-wide follow-ups below need a live table object; once it has been
                    // collected they are skipped.
                    if (_parentTable != null && _parentTable.Target != null)
                    {
                        if (_parentTable.Target is DataModel)
                        {
                            var model = _parentTable.Target as DataModel;
                            // IsChanged is only raised on table nodes that already have the
                            // attribute; a missing attribute is not added.
                            if (model.Node != null && (model.Node as XmlElement).HasAttribute("IsChanged"))
                            {
                                model.SetValue("IsChanged", Boolean.TrueString, true);
                            }
                            //是否投标报价 联动设置
                            if (this.NodeName.Equals("是否投标报价"))
                            {
                                //获取是否包含经济标节点
                                XmlNode node1 = model.Node.SelectSingleNode("../../基本信息/是否包含经济标");

                                if (node1 != null)
                                {
                                    DataModel itemObj = new DataModel(node1);
                                    // 基本信息/是否包含经济标, two levels above the table, becomes True when
                                    // any row's 是否投标报价 cell is 'True' and False otherwise. The
                                    // summary therefore follows the whole column, not just this
                                    // cell.
                                    if (model.Node.SelectSingleNode("Item/" + this.NodeName + "[@Value='True']") != null)
                                    {
                                        itemObj.SetValue("Value", Boolean.TrueString, false);
                                    }
                                    else
                                    {
                                        itemObj.SetValue("Value", Boolean.FalseString, false);
                                    }
                                }
                            }

                            //暗标/明标 联动设置
                            if (this.NodeName.Equals("是否暗标"))
                            {
                                //获取是否暗标节点
                                XmlNode node = model.Node.SelectSingleNode("../../基本信息/是否暗标");
                                if (node != null)
                                {
                                    DataModel itemObj = new DataModel(node);
                                    // Same rule for 是否暗标: any row with 'True' sets the summary to
                                    // 暗标, and no such row sets it to 明标.
                                    if (model.Node.SelectSingleNode("Item/" + this.NodeName + "[@Value='True']") != null)
                                    {
                                        itemObj.SetValue("Value", "暗标", false);
                                    }
                                    else
                                    {
                                        itemObj.SetValue("Value", "明标", false);
                                    }
                                }
                            }
                            //投标函，同步不同评审办法的评审类型
                            string guid = this.Node.ParentNode.GetValue("GroupID");
                            // Rows that share this row's non-empty GroupID take this cell's 评审类型
                            // Value, this row included. Changing one row's type therefore changes
                            // the whole group.
                            if (guid != "" && this.NodeName.Equals("评审类型"))
                            {
                                foreach (XmlNode node in this.Node.SelectNodes("../../Item"))
                                {
                                    if (node.GetValue("GroupID") == guid)
                                    {
                                        new DataModel(node.SelectSingleNode("评审类型")).SetValue("Value", this.Node.GetValue("Value"), false);
                                    }
                                }
                            }

                        }
                    }

                    return bsetsuccess;
                }

                /// <summary>
                /// Passes member reads straight to the base class.
                /// </summary>
                public override bool TryGetMember(GetMemberBinder binder, out object result)
                {
                    return base.TryGetMember(binder, out result);
                }


                /// <summary>
                /// Returns the cell's error text from the base indexer using the cell's own name,
                /// whatever columnName was asked for. A 项数 cell whose IsCheck attribute is
                /// non-empty and reads false reports no error.
                /// </summary>
                public override string this[string columnName]
                {
                    get
                    {
                        string result = string.Empty;
                        if (this.Node != null)
                        {
                            XmlElement xElem = this.Node as XmlElement;
                            var _vValue = (_parentRow.Target as RowDataModel).GetValue(this.NodeName);
                            if (xElem != null && xElem.Name == "项数" && xElem.GetAttribute("IsCheck") != null && !string.IsNullOrEmpty(xElem.GetAttribute("IsCheck")) && !(xElem.GetAttribute("IsCheck")).ToBoolean())
                            {
                                return "";
                            }

                            result = base[this.NodeName];
                            //验证错误数量 更新表
                            if (_parentTable != null && (_parentTable.Target as Model).Node as XmlElement != null && ((_parentTable.Target as Model).Node as XmlElement).HasAttribute("ErrorCount"))
                            {
                                new DataModel((_parentTable.Target as Model).Node).SetValue("ErrorCount", "0", true);
                            }
                        }
                        return result;
                    }
                }

                /// <summary>
                /// Returns the same constant text for every cell.
                /// </summary>
                public string GroupName
                {
                    get
                    {
                        return "rrr";
                    }
                }

                /// <summary>
                /// 内容对齐方式
                /// </summary>
                public string HorizontalAlignment
                {
                    // The order of lookup is the cell's own attribute, then the column header's
                    // attribute, then Left. For example, a header HorizontalAlignment of Center
                    // applies to every cell in that column that has no setting of its own.
                    get
                    {
                        if (this.Node != null)
                        {
                            if ((this.Node as XmlElement).HasAttribute("HorizontalAlignment"))
                            {
                                return GetValueAsString("HorizontalAlignment", "HorizontalAlignment");
                            }
                            else if (this._parentTable.Target is Model)
                            {
                                var model = this._parentTable.Target as Model;
                                if (model != null)
                                {
                                    XmlNode headerNode = model.Node.GetExtensionNode("Controls/Header/" + this.NodeName);
                                    if ((headerNode as XmlElement).HasAttribute("HorizontalAlignment"))
                                    {
                                        return new DataModel(headerNode).GetValueAsString("HorizontalAlignment", "HorizontalAlignment");
                                    }
                                    else
                                    {
                                        return "Left";
                                    }
                                }
                            }
                        }
                        return "Left";
                    }
                }
                /// <summary>
                /// 水印值
                /// </summary>
                public string Watermark
                {
                    // Cells that are not editable show no watermark; this includes every cell in
                    // 投标 mode, because IsEditable returns false there. Editable cells use their
                    // own Watermark attribute or the default prompt 请输入.
                    get
                    {
                        if (this.Node == null)
                        {
                            return "";
                        }

                        if (!this.IsEditable)
                        {
                            return string.Empty;
                        }

                        if ((this.Node as XmlElement).HasAttribute("Watermark"))
                        {
                            return GetValue("Watermark", "Watermark").ToSafeString();
                        }
                        return "请输入";
                    }
                }

                /// <summary>
                /// 是否可编辑
                /// </summary>
                public bool IsEditable
                {
                    // In the 投标 solution type every cell with a node is locked. Otherwise the
                    // cell's Editable attribute decides, then the column header's Editable. Cells
                    // without a node, or whose table is not a Model, count as editable.
                    get
                    {
                        if (this.Node != null)
                        {
                            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                            {
                                return false;
                            }
                            if ((this.Node as XmlElement).HasAttribute("Editable"))
                            {
                                return (GetValueAsBoolean("Editable", "IsEditable"));
                            }
                            else if (this._parentTable.Target is Model)
                            {
                                var model = this._parentTable.Target as Model;
                                if (model != null)
                                {
                                    XmlNode headerNode = model.Node.GetExtensionNode("Controls/Header/" + this.NodeName);
                                    if (new DataModel(headerNode).GetValueAsBoolean("Editable", "IsEditable"))
                                        return true;
                                    return false;
                                }
                            }

                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                /// <summary>
                /// 是否为只读
                /// </summary>
                public bool IsReadOnly
                {
                    // Reads the same Editable sources as IsEditable and returns the opposite. The
                    // exception is a cell without a node, which is read-only here but editable
                    // there.
                    get
                    {
                        if (this.Node != null)
                        {
                            bool tmp = true;
                            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
                            {
                                return true;
                            }
                            if ((this.Node as XmlElement).HasAttribute("Editable"))
                            {
                                tmp = GetValueAsBoolean("Editable", "IsReadOnly");
                            }
                            else if (this._parentTable.Target is Model)
                            {
                                var model = this._parentTable.Target as Model;
                                if (model != null)
                                {
                                    XmlNode headerNode = model.Node.GetExtensionNode("Controls/Header/" + this.NodeName);
                                    tmp = new DataModel(headerNode).GetValueAsBoolean("Editable", "IsReadOnly");
                                }
                            }

                            return !tmp;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                //字体粗细
                public string FontWeight
                {
                    // Returns Normal unless TrySetMember has set ValueChanged; after that, it
                    // returns the weight copied from ValueChangedFontWeight.
                    get
                    {
                        string weight = GetValueAsString("ValueChangedFontWeight", "FontWeight");
                        if (!GetValueAsBoolean("ValueChanged"))
                        {
                            return "Normal";
                        }
                        return weight;
                    }
                }

                //字体Foreground
                public string Foreground
                {
                    // Returns an empty string until a write sets ValueChanged; after that, it
                    // returns the copied ValueChangedForeground.
                    get
                    {
                        string foreground = GetValueAsString("ValueChangedForeground", "Foreground");
                        if (!GetValueAsBoolean("ValueChanged"))
                        {
                            return "";
                        }
                        return foreground;
                    }
                }

                /// <summary>
                /// Setting the text also pushes it to the table Model. The table message is
                /// therefore whatever the last cell or row wrote.
                /// </summary>
                private string errorText;

                public string ErrorText
                {
                    get
                    {
                        return errorText;
                    }
                    set
                    {
                        (_parentTable.Target as Model).ErrorText = value;
                        errorText = value;

                    }
                }

                /// <summary>
                /// 失去焦点但未赋值时
                /// </summary>
                public RelayCommand LostFocus
                {
                    // Each read builds a new command whose action does nothing.
                    get 
                    {
                        return new RelayCommand((sender) =>
                        {
                        });
                    }
                }

                #region 业务方法
                /// <summary>
                /// 将当前节点添加到答疑列表节点中
                /// </summary>
                /// <param name="node">当前节点</param>
                private void AddChangeToAnswerList(XmlNode node, string oldValue, string value, int index, int Type)
                {
                    // Writes one entry into 修改变更列表 of the last Item under 编制答疑/答疑列表; nothing is
                    // written when that list or its NewRowTemplate is missing. Entries are keyed
                    // by chapter + node name + command + index: for example, chapter "T", node 单价,
                    // a modify and row 3 give "T单价ModifyNode3". Any exception is only logged.
                    try
                    {

                        // Changes to ErrorCount nodes are never recorded.
                        if (!node.Name.Equals("ErrorCount"))
                        {
                            DataModel answerListModel = new DataModel("编制答疑/答疑列表");
                            //答疑列表尚未初始化，不需要记录
                            if (answerListModel.Node == null)
                                return;

                            // XPath positions start at 1, so Item[count] is the last answer list
                            // entry. With no entries, nothing is recorded.
                            int currentAnswerListCount = answerListModel.Node.SelectNodes("Item").Count;
                            if (currentAnswerListCount > 0)
                            {
                                DataModel _DataModel = new DataModel("编制答疑/答疑列表/Item[" + currentAnswerListCount + "]/答疑对比表/修改变更列表");
                                if (_DataModel != null && _DataModel.Node != null)
                                {
                                    // 格式转换
                                    XmlNode newNode1 = _DataModel.Node.SelectSingleNode("Extension/Controls/NewRowTemplate/Item");
                                    if (newNode1 != null)
                                    {
                                        string str = string.Empty;
                                        // The chapter is the table node's 名称 attribute when it has
                                        // one, otherwise the table element's name (cell → row →
                                        // table).
                                        if (this.Node != null && this.Node.ParentNode.ParentNode.Attributes["名称"] != null)
                                        {
                                            str = this.Node.ParentNode.ParentNode.GetValue("名称");
                                        }
                                        else
                                        {
                                            str = this.Node.ParentNode.ParentNode.Name;
                                        }
                                        string strCommand = string.Empty;
                                        if (Type == 1)
                                        {
                                            strCommand = "AddNode";
                                        }
                                        else if (Type == 2)
                                        {
                                            strCommand = "AddChildNode";
                                        }
                                        else if (Type == 3)
                                        {
                                            strCommand = "DelNode";
                                        }
                                        else
                                        {
                                            strCommand = "ModifyNode";
                                        }
                                        // Looks up an earlier entry for the same chapter, node,
                                        // command and row.
                                        XmlNode changeDifferenceNode = _DataModel.Node.SelectSingleNode("Item[@Name='" + str + node.Name + strCommand + index + "']");
                                        // Add, add-child and delete always append a new entry. A
                                        // modification appends only when no entry with the same
                                        // key exists yet.
                                        if (changeDifferenceNode == null || Type == 1 || Type == 2 || Type == 3)
                                        {
                                            // Fills a deep copy of the template row with the
                                            // chapter, a "name,序号index" label, the old content and
                                            // the new content.
                                            XmlNode newNode = newNode1.Clone();
                                            (newNode as XmlElement).SetAttribute("Name", str + node.Name + strCommand + index);
                                            (newNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", str);
                                            (newNode.SelectSingleNode("名称") as XmlElement).SetAttribute("Value", (node.Name + ",序号" + index));
                                            (newNode.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
                                            switch (Type)
                                            {
                                                case 0:
                                                    (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                                    break;
                                                case 1:
                                                    (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "新增行");
                                                    break;
                                                case 2:
                                                    (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "新增子项");
                                                    break;
                                                case 3:
                                                    (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", "删除行");
                                                    break;
                                                default:
                                                    (newNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                                    break;
                                            }

                                            _DataModel.Node.AppendChild(newNode);
                                        }
                                        else
                                        {

                                            //更新标题
                                            if (this.Node != null && this.Node.ParentNode.ParentNode.Attributes["名称"] != null)
                                            {
                                                (changeDifferenceNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", this.Node.ParentNode.ParentNode.GetValue("名称"));
                                            }
                                            else
                                            {
                                                (changeDifferenceNode.SelectSingleNode("章节") as XmlElement).SetAttribute("Value", this.Node.ParentNode.ParentNode.Name);
                                            }

                                            // Only the first original content is kept: an empty
                                            // 变更原内容 is filled in, while an existing one stays as
                                            // it is.
                                            if (string.IsNullOrEmpty((changeDifferenceNode.SelectSingleNode("变更原内容").GetValue("Value"))))
                                            {
                                                (changeDifferenceNode.SelectSingleNode("变更原内容") as XmlElement).SetAttribute("Value", oldValue);
                                            }

                                            // Editing back to the original drops the entry. For
                                            // example, 5→6 creates (5, 6), 6→7 updates it to (5,
                                            // 7), and 7→5 removes it.
                                            if (changeDifferenceNode.SelectSingleNode("变更原内容").GetValue("Value").Equals(value.ToString()))
                                            {
                                                _DataModel.Node.RemoveChild(changeDifferenceNode);
                                            }
                                            else
                                            {
                                                (changeDifferenceNode.SelectSingleNode("变更后内容") as XmlElement).SetAttribute("Value", value.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged only; recording failures never stop the cell write.
                        GEB7Logger.Error("AddChangeToAnswerList:", ex);
                    }
                }

                #endregion
            }
        }
    }
}

/*
 * Writes values entered on a web page into an XML-backed DataModel and keeps the Validated flag of
 * each matching Control element in step. synchroDataToDataModel stores the value, sets the flag
 * from whether the value is empty, and for radio buttons clears or fills the controls named in
 * CheckIsValidated. ChangeControlValidated walks the XML tree recursively and resets ErrorCount
 * when a flag changes.
 */
extern alias fw;
using System;
using DALMELIO.Core.Util;
using System.Xml;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Html
{
    public class SynchroDataEvent
    {
        // 锁 存放lock 使用的对象
        private static readonly string LockString = string.Intern("56C3D29D-4765-4F90-A5F5-5590E4927DF1");
        public DataModel _Model;

        public SynchroDataEvent(DataModel model)
        {
            _Model = model;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="ControlName">网页填入控件</param>
        /// <param name="Value">控件值</param>
        /// <param name="type">控件类型 函数： Input, Select, DatePicker,Checkbox,DateTimePicker,Table,Radio</param>
        public void synchroDataToDataModel(string ControlName, string Value, string type)
        {
            lock (LockString)
            {
                // ControlName is used as an XPath relative to the model's node.
                XmlNode Node = this._Model.Node.SelectSingleNode(ControlName);
                if (Node.Attributes["Path"] != null)
                {
                    // With a Path attribute, the value goes to a DataModel built from that path
                    // cut before its last slash instead of into _Model; for example,
                    // "Root/Floor/Name" gives "Root/Floor".
                    DataModel Model = new DataModel(Node.GetValue("Path").Substring(0, Node.GetValue("Path").LastIndexOf("/")));
                    Model.SetValue(ControlName, Value);
                }
                else
                {
                    _Model.SetValue(ControlName, Value);
                }
                //将Value赋给datamodel模型
                this.ChangeControlValidated(ControlName, _Model.Node.ChildNodes, string.IsNullOrEmpty(Value) ? "False" : "True");
                switch (type)
                {
                    case "Input":
                    case "Select":
                    case "Checkbox":
                    case "DatePicker":
                    case "DateTimePicker":
                    case "Table":
                        break;
                    case "Radio":
                        if (Node.Attributes["CheckIsValidated"] != null)
                        {
                            // CheckIsValidated holds comma-separated name=value pairs; for
                            // "A=1,B=2" and Value "1", control A is cleared and marked False,
                            // while B gets six spaces and is marked True.
                            string[] tempstrs = Node.GetValue("CheckIsValidated").Split(',');
                            foreach (string tempstr in tempstrs)
                            {
                                string[] keyvalue = tempstr.Split('=');
                                if (Value.Equals(keyvalue[1]))
                                {
                                    _Model.SetValue(keyvalue[0], "");//修改 GroupValidator
                                    ChangeControlValidated(keyvalue[0], _Model.Node.ChildNodes, "False");
                                }
                                else
                                {
                                    _Model.SetValue(keyvalue[0], "      ");
                                    ChangeControlValidated(keyvalue[0], _Model.Node.ChildNodes, "True");
                                }
                            }
                        }
                        break;
                    // Any other type returns here, after the value has already been stored and its
                    // flag set.
                    default:
                        return;
                }
            }
        }

        // <summary>
        // 改变是否校验过的属性值  楼层下控件名不能有重复  
        // </summary>
        // <param name="ControlName">控件名</param>
        // <param name="nodes">楼层</param>
        // <param name="IsValidated">是否校验过</param>
        private void ChangeControlValidated(string ControlName, XmlNodeList nodes, string IsValidated)
        {
            foreach (XmlNode node in nodes)
            {

                if (node.HasChildNodes)
                {
                    ChangeControlValidated(ControlName, node.ChildNodes, IsValidated);
                }
                else
                {
                    if (node.Name == "Control" && (node as XmlElement).GetAttribute("ControlName") == ControlName)
                    {
                        XmlElement node_element = (XmlElement)node;
                        // An unchanged flag returns from this level at once, which skips the
                        // remaining siblings here and the ErrorCount reset; outer levels keep
                        // looping.
                        if (IsValidated.Equals(node_element.GetAttribute("Validated")))
                        {
                            return;
                        }
                        node_element.SetAttribute("Validated", IsValidated);
                        DataModel Model_Node = new DataModel(node.ParentNode);
                        // When the flag changes, ErrorCount is reset to 0 on the control's parent
                        // node and on the whole model.
                        Model_Node.SetValue("ErrorCount", 0, true);
                        if (_Model != null)
                        {
                            _Model.SetValue("ErrorCount", 0, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 校验身份证号码, by the form's IDCodeValidate rule (an empty message means valid).
        /// </summary>
        public static bool ValidateIDCode(string idCode)
        {
            // Delegates to the IDCodeValidateAttribute from the assembly referenced through the fw
            // alias.
            return string.IsNullOrEmpty(new fw::DALMELIO.Framework.IDCodeValidateAttribute().Validate(idCode));
        }
    }
}

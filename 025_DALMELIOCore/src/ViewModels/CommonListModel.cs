/*
 * Builds a view model for a list section described by an XML control node. The constructor stores
 * the visibility expressions, the header node and the read-only flag, may restyle the parent's
 * GroupBox1, and then calls InitCtrs. InitCtrs reads the Controls extension of Node, sets Columns,
 * and turns each child element into a UserControl chosen by its Type attribute. The finished list
 * is published once through Ctrs. Header builds its own control from Header/Control in the same
 * way, or falls back to text. Visible and VisibleContent are evaluated on each read through
 * EvalExpression.
 */
using DALMELIO.Core.Controls;
using DALMELIO.Core.Controls.Common;
using DALMELIO.Core.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DALMELIO.Core.ViewModels
{
    public class CommonListModel : DataModel
    {
        /// <summary>
        /// Held as a weak reference and read only in the constructor, to reach the parent
        /// UserControl's resources and its GroupBox1.
        /// </summary>
        private WeakReference _parent;
        /// <summary>
        /// Raw expressions from the Visible and VisbleContent attributes, evaluated on demand by
        /// the matching properties.
        /// </summary>
        string _visibleExp, _visibleContent;
        /// <summary>
        /// The control node itself; Header reads its Header attribute when there is no
        /// Header/Control child.
        /// </summary>
        XmlNode self = null;
        bool _readOnly = false;
        /// <summary>
        /// First Header/Control child of the control node, or null; it decides which branch Header
        /// takes.
        /// </summary>
        XmlNode _headerNode = null;
        /// <summary>
        /// The border style is touched only when a parent is given. readOnly is stored before
        /// InitCtrs runs, so every input control it creates receives the flag.
        /// </summary>
        public CommonListModel(string path, XmlNode control, bool readOnly, string borderType = "", WeakReference parent = null) : base(path)
        {
            _visibleExp = control.GetValue("Visible");
            _visibleContent = control.GetValue("VisbleContent");
            _headerNode = control.SelectSingleNode(@"Header/Control");
            self = control;
            _readOnly = readOnly;
            if (parent != null)
            {
                _parent = parent;
                // A null or empty borderType is treated as "None", so a parent gets the NoneBorder
                // style unless "Solid" is requested.
                if (string.IsNullOrEmpty(borderType))
                {
                    borderType = "None";
                }
                switch (borderType)
                {
                    case "Solid":
                        // Looks up the Border style in the parent's resources and assigns it to
                        // the parent's GroupBox1; the None case does the same with NoneBorder.
                        Style sss = (_parent.Target as UserControl).FindResource("Border") as Style;
                        (((_parent.Target as UserControl).FindName("GroupBox1") as GroupBox)).Style = sss;
                        break;
                    case "None":
                        Style sss1 = (_parent.Target as UserControl).FindResource("NoneBorder") as Style;
                        (((_parent.Target as UserControl).FindName("GroupBox1") as GroupBox)).Style = sss1;
                        break;
                    // Any other border type leaves the GroupBox style as it is.
                    default:
                        break;
                }

            }

            // Runs last, after all fields are set, because the controls it builds read _readOnly.
            InitCtrs();
        }
        public bool Visible
        {
            get { return EvalExpression(_visibleExp, "Visible"); }
        }
        public bool VisibleContent
        {
            get { return EvalExpression(_visibleContent, "VisbleContent"); }
        }
        public object Header
        {
            get
            {
                // Each read builds a new control instance, so a binding that reads Header again
                // gets a new control rather than the previous one.
                if (_headerNode != null)
                {
                    string strType = _headerNode.GetValue("Type");
                    string bordertype = _headerNode.GetValue("BorderType");
                    // A missing Type defaults to Text; a name that is not in ControlType makes
                    // Enum.Parse throw ArgumentException.
                    ControlType type = ControlType.Text;
                    if (!String.IsNullOrEmpty(strType))
                    {
                        type = (ControlType)Enum.Parse(typeof(ControlType), strType);
                    }

                    UserControl ctr = null;
                    switch (type)
                    {
                        case ControlType.Text:
                            ctr = new TextControl(XPath, _headerNode);
                            break;
                        case ControlType.Radio:
                            ctr = new RadioControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.Combox:
                            ctr = new ComboxControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.Input:
                            ctr = new InputControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.DateTime:
                            ctr = new TimeControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.OneInput:
                            ctr = new OneInputControl(XPath, _headerNode, _readOnly, bordertype);
                            break;
                        case ControlType.TwoInput:
                            ctr = new TwoInputControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.DropDown:
                            ctr = new DropDownControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.ThreeInput:
                            ctr = new ThreeInputControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.FourInput:
                            ctr = new FourInputControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.AreaInput:
                            ctr = new AreaInputControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.ListBox:
                            ctr = new ListBoxControl(XPath, _headerNode, _readOnly);
                            break;
                        case ControlType.List:
                            ctr = new ListControl(XPath, _headerNode, bordertype, _readOnly);
                            break;
                        case ControlType.Table:
                            ctr = new TableControl(XPath, null);
                            break;
                        default:
                            break;
                    }

                    return ctr;
                }
                else
                {
                    // Without a Header/Control child the header is plain text: the Header
                    // attribute if it is non-empty, otherwise the node name.
                    string header = self.GetValue("Header");
                    if (!String.IsNullOrEmpty(header))
                    {
                        return header;
                    }
                    else
                    {
                        return NodeName;
                    }
                }
            }
        }
        /// <summary>
        /// Starts as an empty collection, so Ctrs is never null even when InitCtrs returns early.
        /// </summary>
        ObservableCollection<UserControl> _ctrs = new ObservableCollection<UserControl>();

        private void InitCtrs()
        {
            // Without a Controls extension node the list stays empty and Columns keeps its default
            // of 2.
            if (Node.GetExtensionNode("Controls") == null) return;
            string columns = Node.GetExtensionNode("Controls").GetValue("Columns");
            if (!string.IsNullOrEmpty(columns))
            {
                // Convert.ToInt32 throws FormatException for non-numeric text; for example,
                // Columns="3" sets Columns to 3 before any control is built.
                Columns = Convert.ToInt32(columns);
            }
            // Controls are gathered in a local collection and assigned once at the end, so Ctrs
            // changes in a single step.
            ObservableCollection<UserControl> ctrs = new ObservableCollection<UserControl>();

            foreach (XmlNode item in Node.GetExtensionNode("Controls").ChildNodes)
            {
                // An item without a Type stays None, which matches no case and is skipped; unlike
                // Header, there is no Text default here.
                ControlType clrType = ControlType.None;
                string strType = item.GetValue("Type");
                if (!String.IsNullOrEmpty(strType))
                {
                    clrType = (ControlType)Enum.Parse(typeof(ControlType), strType);
                }

                // BorderType is passed on only to OneInput and List controls.
                string bordertype = item.GetValue("BorderType");
                UserControl ctr = null;
                switch (clrType)
                {
                    case ControlType.Text:
                        ctr = new TextControl(XPath, item);
                        break;
                    case ControlType.Radio:
                        ctr = new RadioControl(XPath, item, _readOnly);
                        break;
                    case ControlType.Combox:
                        ctr = new ComboxControl(XPath, item, _readOnly);
                        break;
                    case ControlType.Input:
                        ctr = new InputControl(XPath, item, _readOnly);
                        break;
                    case ControlType.DateTime:
                        ctr = new TimeControl(XPath, item, _readOnly);
                        break;
                    case ControlType.OneInput:
                        ctr = new OneInputControl(XPath, item, _readOnly, bordertype);
                        break;
                    case ControlType.TwoInput:
                        ctr = new TwoInputControl(XPath, item, _readOnly);
                        break;
                    case ControlType.DropDown:
                        ctr = new DropDownControl(XPath, item, _readOnly);
                        break;
                    case ControlType.ThreeInput:
                        ctr = new ThreeInputControl(XPath, item, _readOnly);
                        break;
                    case ControlType.FourInput:
                        ctr = new FourInputControl(XPath, item, _readOnly);
                        break;
                    case ControlType.AreaInput:
                        ctr = new AreaInputControl(XPath, item, _readOnly);
                        break;
                    case ControlType.ListBox:
                        ctr = new ListBoxControl(XPath, item, _readOnly);
                        break;
                    case ControlType.List:
                        ctr = new ListControl(XPath, item, bordertype, _readOnly);
                        break;
                    case ControlType.Table:
                        // A Table control gets its own path: Path, or Template when Path is empty,
                        // appended to XPath. For example, XPath "Root/Item" with Path "Rows" gives
                        // "Root/Item/Rows" before TrimEnd with "/" is applied.
                        string ctlPath = item.GetValue("Path");
                        if (String.IsNullOrEmpty(ctlPath))
                        {
                            ctlPath = item.GetValue("Template");
                        }
                        ctr = new TableControl((XPath + "/" + ctlPath).TrimEnd("/", StringComparison.Ordinal), item);
                        break;
                    default:
                        break;
                }

                // Items whose type has no case leave ctr null, so the collection holds only
                // controls that were actually built.
                if (ctr != null)
                {
                    ctrs.Add(ctr);
                }
            }

            // Assigned through the setter so that SetProperty receives the "Ctrs" name.
            Ctrs = ctrs;
        }
        public ObservableCollection<UserControl> Ctrs
        {
            get
            {
                return _ctrs;
            }

            set
            {
                this.SetProperty(ref _ctrs, value, "Ctrs");
            }
        }
        /// <summary>
        /// Default column count, used when the Controls node has no Columns attribute.
        /// </summary>
        int _columns = 2;
        /// <summary>
        /// 可用列数
        /// </summary>
        public int Columns
        {
            get
            {
                return _columns;
            }

            set
            {
                this.SetProperty(ref _columns, value, "Columns");
            }
        }
    }
}

/*
 * Models one step in the workbench navigation flow: a button with a header, icon and line width,
 * tied to the page model loaded for that step. Visibility and enablement are supplied as delegates
 * and are evaluated into BindVisible and BindEnabled only when UpdateExpr runs, which also
 * cascades to the page model. The step number comes from the step's position among the visible
 * pads held by ServiceManager.WorkBenchService. A selection change calls
 * ServiceManager.UpdateWorkBench through the property-change handler. Error counting adds one for
 * a visible step with no page model, or otherwise defers to the page model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DependencyObject = System.Windows.DependencyObject;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 功能选择导航的数据模型以及选中后操作
    /// </summary>
    public class NavFlow : PageModelBase
    {
        /// <summary>
        /// 与装入Frame相关联的数据模型
        /// </summary>
        public WorkBenchBaseModel PageModel
        {
            get { return _pageModel; }
            set
            {
                if (Equals(_pageModel, value)) return;
                _pageModel = value;
                RaisePropertyChanged("PageModel");
            }
        }

        /// <summary>
        /// 工作步骤的编号，该编号不是界面显示时的编号，而是一个可以代表功能内容的编号
        /// </summary>
        public int No => ServiceManager.WorkBenchService.FlowPads
            .Where(p => p.Visible.Invoke())
            .ToList().IndexOf(this) + 1;

        /// <summary>
        /// 显示在按钮上的标题，如果为空则在按钮上显示Num
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                if (string.Equals(_header, value, StringComparison.Ordinal)) return;
                _header = value;
                RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// 显示在按钮上的图标
        /// </summary>
        public string IcoImage
        {
            get { return _iconImage; }
            set
            {
                if (string.Equals(_iconImage, value, StringComparison.Ordinal)) return;
                _iconImage = value;
                RaisePropertyChanged("IcoImage");
            }
        }
        /// <summary>
        /// 导航按钮被选中的状态
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Only framework code can set this. A change is what OnPropertyChanged reacts to by
            // calling ServiceManager.UpdateWorkBench.
            internal set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 导航按钮被鼠标悬停状态
        /// </summary>
        public bool IsOver
        {
            get { return _isOver; }
            internal set
            {
                if (_isOver == value) return;
                _isOver = value;
                RaisePropertyChanged("IsOver");
            }
        }

        /// <summary>
        /// 是否可见的表达式，可根据列数进行跳转和引导用户
        /// </summary>
        public Func<bool> Visible
        {
            // No, UpdateExpr and SumErrorCount invoke this without a null check, so it must not be
            // set to null; the default always returns true. It also filters FlowPads for No. For
            // example, with pads A, B (hidden) and C, C gets No 2, and a hidden pad gets 0 because
            // IndexOf returns -1.
            get { return _visible; }
            set
            {
                if (Equals(_visible, value)) return;
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Cached result of Visible for XAML. It changes only when UpdateExpr runs, not when the
        /// delegate's outcome changes on its own.
        /// </summary>
        public Visibility BindVisible
        {
            get { return _bindVisible; }
            private set
            {
                if (_bindVisible == value) return;
                _bindVisible = value;
                RaisePropertyChanged("BindVisible");
            }
        }

        /// <summary>
        /// 是否可点击的表达式
        /// </summary>
        public Func<bool> Enabled
        {
            get { return _enabled; }
            set
            {
                if (Equals(_enabled, value)) return;
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Hides an inherited BindEnabled. It is true only when the current solution is loaded and
        /// Enabled returns true, and only UpdateExpr recomputes it.
        /// </summary>
        public new bool BindEnabled
        {
            get { return _bindEnabled; }
            private set
            {
                if (_bindEnabled == value) return;
                _bindEnabled = value;
                RaisePropertyChanged("BindEnabled");
            }
        }

        /// <summary>
        /// 按钮间线段的长度
        /// </summary>
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (_lineWidth == value) return;
                _lineWidth = value;
                RaisePropertyChanged("LineWidth");
            }
        }

        public FlowCommand Command
        {
            get { return _command; }
            set
            {
                if (Equals(_command, value)) return;
                _command = value;
                RaisePropertyChanged("Command");
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // This runs after the base handling. An IsSelected change that arrives here calls
            // UpdateWorkBench whether the step was selected or deselected.
            if (e.PropertyName.Equals("IsSelected")) //按钮选中后进入业务的过程
            {
                ServiceManager.UpdateWorkBench();
            }
        }

        #region 方法

        internal void UpdateExpr()
        {
            // Visible is evaluated first. Because && short-circuits, Enabled is invoked only when
            // the current solution is loaded. The page model is refreshed last.
            BindVisible = Visible.Invoke() ? Visibility.Visible : Visibility.Collapsed;
            BindEnabled = ServiceManager.SlnService.CurrentSln.IsLoaded && Enabled.Invoke();
            if (PageModel != null) PageModel.UpdateExpr();
        }

        public override int SumErrorCount()
        {
            var r = 0;
            // A hidden step counts 0. A visible step with no PageModel counts 1, and a visible
            // step whose page model reports 3 counts 3.
            if (Visible.Invoke())
            {
                r += PageModel == null ? 1 : PageModel.SumErrorCount();
            }
            ErrorCount = r;
            return ErrorCount;
        }

        #endregion 方法

        #region 属性申明

        private WorkBenchBaseModel _pageModel;
        private string _header;
        private string _iconImage;
        private bool _isSelected;
        private bool _isOver;
        private Func<bool> _visible = () => true;
        private Visibility _bindVisible = Visibility.Visible;
        private Func<bool> _enabled = () => true;
        private bool _bindEnabled = true;
        private double _lineWidth = 100;
        private FlowCommand _command;


        #endregion 属性申明

        #region 构造函数

        /// <summary>
        /// Sets Header and PageModel through their setters, so PropertyChanged is raised for both
        /// during construction. Visible and Enabled keep their always-true defaults until replaced.
        /// </summary>
        public NavFlow(string header, WorkBenchBaseModel pagemodel)
        {
            Header = header;
            PageModel = pagemodel;
        }

        #endregion 构造函数
    }
}

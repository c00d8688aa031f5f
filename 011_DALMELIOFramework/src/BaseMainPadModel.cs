/*
 * Backs a main window made of a row of flow steps, a row of tool buttons, a central work page and
 * an optional popped-up page, each exposed as a change-notifying property for binding. The
 * constructor builds FlowCommand and ToolCommand, and both receive the clicked NavFlow or NavTool
 * as their parameter. A flow without its own Command goes to OpenFlow, which swaps WorkPad and
 * recomputes the selected and completed state of every step. When PoppedUpPad changes, the current
 * work page's WorkBenchBaseModel has its FixAirspace flag driven to a value its listeners are sure
 * to be notified of.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;

namespace DALMELIO.Framework
{
    public class BaseMainPadModel : NotifyModel
    {
        /// <summary>
        /// Number of the step last opened through OpenFlow. It starts at 1 and is read only there,
        /// to decide which steps count as over.
        /// </summary>
        private int FlowStepNow = 1;
        public ObservableCollection<NavFlow> FlowPads
        {
            get => _FlowPads;
            set
            {
                if (Equals(_FlowPads, value)) return;
                _FlowPads = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<NavTool> ToolPads
        {
            get => _ToolPads;
            set
            {
                if (Equals(_ToolPads, value)) return;
                _ToolPads = value;
                RaisePropertyChanged();
            }
        }

        public UserControl WorkPad
        {
            get => _WorkPad;
            set
            {
                if (Equals(_WorkPad, value)) return;
                _WorkPad = value;
                RaisePropertyChanged();
            }
        }

        public UserControl PoppedUpPad
        {
            get => _PoppedUpPad;
            set
            {
                if (Equals(_PoppedUpPad, value)) return;
                _PoppedUpPad = value;
                RaisePropertyChanged();
            }
        }

        public string FooterMsg
        {
            get => _FooterMsg;
            set
            {
                if (string.Equals(_FooterMsg, value, StringComparison.Ordinal)) return;
                _FooterMsg = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand FlowCommand
        {
            get => _FlowCommand;
            set
            {
                if (Equals(_FlowCommand, value)) return;
                _FlowCommand = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand ToolCommand
        {
            get => _ToolCommand;
            set
            {
                if (Equals(_ToolCommand, value)) return;
                _ToolCommand = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPopup
        {
            get => _IsPopup;
            set
            {
                if (_IsPopup == value) return;
                _IsPopup = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (_IsEnabled == value) return;
                _IsEnabled = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<NavFlow> _FlowPads = new ObservableCollection<NavFlow>();
        private ObservableCollection<NavTool> _ToolPads = new ObservableCollection<NavTool>();
        private UserControl _WorkPad;
        private UserControl _PoppedUpPad;
        private string _FooterMsg;
        private RelayCommand _FlowCommand;
        private RelayCommand _ToolCommand;
        private bool _IsPopup = false, _IsEnabled = true;


        public BaseMainPadModel()
        {
            // Each click logs the step header twice, as an operation and as a framework action,
            // before acting. A step with its own Command delegate handles itself and OpenFlow is
            // skipped; otherwise its PageModel becomes the new work page. Any exception, including
            // one from the delegate or from OpenFlow, is reported through LogAndShow instead of
            // reaching the UI.
            this.FlowCommand = new RelayCommand(new RelayCommand.Action((sender) =>
            {
                try
                {
                    var nav = sender as NavFlow;
                    ServiceManager.LogOperation($"Flow.{nav.Header}");
                    ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_流程, new Dictionary<string, string>() { { "工具栏流程", nav.Header } });
                    if (nav.Command != null)
                    {
                        nav.Command(nav);
                        return;
                    }
                    this.OpenFlow(nav);
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }));
            // Unlike flows, a tool has no fallback. Without a Command delegate the handler raises
            // an exception naming the tool header, the catch below reports it through LogAndShow,
            // and no operation is logged.
            this.ToolCommand = new RelayCommand(new RelayCommand.Action((sender) =>
            {
                try
                {
                    var tool = sender as NavTool;
                    if (tool.Command != null)
                    {
                        ServiceManager.LogOperation($"Tool.{tool.Header}");
                        ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_按钮, new Dictionary<string, string>() { { "工具栏命令", tool.Header } });
                        tool.Command(tool);
                        return;
                    }
                    throw new Exception($"{tool.Header}未设置Command处理命令");
                }
                catch (Exception ex)
                {
                    ServiceManager.LogAndShow(ex);
                }
            }));
        }
        /// <summary>
        /// Acts only on the PoppedUpPad notification, and only when the work page's DataContext is
        /// a WorkBenchBaseModel.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName.Equals("PoppedUpPad"))
            {
                var BenchModel = this.WorkPad?.DataContext as WorkBenchBaseModel;
                if (BenchModel != null)
                {
                    // Opening a popup clears IsPopup and leaves FixAirspace true; closing leaves
                    // it false. The opposite value is set first because the FixAirspace setter
                    // ignores an unchanged value: if the flag were already true, assigning true
                    // alone would raise no notification.
                    if (this.PoppedUpPad != null)
                    {
                        this.IsPopup = false;
                        BenchModel.FixAirspace = false;
                        BenchModel.FixAirspace = true;
                    }
                    else
                    {
                        BenchModel.FixAirspace = true;
                        BenchModel.FixAirspace = false;
                    }
                }
            }
        }

        /// <summary>
        /// The outgoing page's model is marked unbound first. A null PageModel throws before any
        /// view is built, so WorkPad still holds the old page.
        /// </summary>
        public void OpenFlow(NavFlow nav)
        {
            if (this.WorkPad != null)
                (this.WorkPad.DataContext as WpfPageModel).IsBinded = false;

            if (nav.PageModel == null) throw new Exception($"{nav.Header}步骤pagemodel不能为Null值");

            var page = ViewLocator.AutoWireViewModel(nav.PageModel) as UserControl;

            // The old view's DataContext is cleared before the swap, so that view no longer refers
            // to the previous model.
            if (this.WorkPad != null) this.WorkPad.DataContext = null;
            this.WorkPad = page;
            FlowStepNow = nav.No;
            // Only the opened step is selected, and every step numbered at or below it is over.
            // Opening No 3 marks steps 1, 2 and 3 over and 4 onward not over, so going back to
            // step 2 clears step 3.
            foreach (var item in FlowPads)
            {
                item.IsSelected = item == nav;
                item.IsOver = item.No <= FlowStepNow;
            }
        }
    }
}

/*
 * Main-pad view model for the viewer. Its Open command lets the user pick a file with any
 * extension that a loaded region registers, then opens it in a new instance of the current
 * executable. When PoppedUpPad changes, it toggles FixAirspace on the work pad's model.
 */
#pragma warning disable

using System;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Windows;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Windows.Shapes;
using res = DALMELIO.Framework.Properties.Resources;
using Microsoft.Win32;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using HproseRPC;
using Hprose.RPC;
using DALMELIO.GuxAdapter;

namespace DALMELIO.Framework
{
    public class ViewerMainPageModel : BaseMainPadModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RelayCommand xc;
        public RelayCommand OpenHandler
        {
            get => xc;
            set
            {
                var a = this;
                if (Equals(xc, value)) return;
                xc = value;
                a.RaisePropertyChanged("OpenHandler");
            }
        }
        public ViewerMainPageModel()
        {
            OpenHandler = new RelayCommand(sender=>{
                try
                {
                    string j="";
                    // Five extension kinds from every region in ServiceManager.DicRegions
                    // accumulate into j through JoinExts' ref parameter.
                    foreach(var region in ServiceManager.DicRegions.Values)
                    {
                        ServiceManager.JoinExts(ref j,region.扩展名.招标文件);
                        ServiceManager.JoinExts(ref j,region.扩展名.投标文件);
                        ServiceManager.JoinExts(ref j,region.扩展名.答疑文件);
                        ServiceManager.JoinExts(ref j,region.扩展名.控制价文件);
                        ServiceManager.JoinExts(ref j,region.扩展名.未加密投标文件);
                    }

                    // The same joined list serves as both the shown description and the match
                    // pattern of the filter.
                    var OpenDlg=new OpenFileDialog(){
                        Filter=string.Format("标书文件({0})|{1}",j,j),
                    };
                    if(OpenDlg.ShowDialog() ?? false)
                    {
                        ServiceManager.GuxLogFrameworkAction(FnSort.工具栏_打开);
                        var proc = new System.Diagnostics.Process();
                        proc.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{System.Diagnostics.Process.GetCurrentProcess().ProcessName}.exe");
                        // The chosen path is quoted so it reaches the new process as one argument.
                        proc.StartInfo.Arguments = $"\"{OpenDlg.FileName}\"";
                        proc.Start();
                    }
                }
                catch (Exception e)
                {
                    ServiceManager.LogAndShow(e);
                }
            });
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling runs first; only PoppedUpPad changes are handled, and only when
            // WorkPad's DataContext is a WorkBenchBaseModel.
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName.Equals("PoppedUpPad"))
            {
                if (WorkPad?.DataContext is WorkBenchBaseModel model)
                {
                    // Writing the opposite value first makes the last write a change from a
                    // different value, even if FixAirspace already held it. It ends true while a
                    // pad is popped up and false once PoppedUpPad is null.
                    if (PoppedUpPad != null)
                    {
                        model.FixAirspace = false;
                        model.FixAirspace = true;
                    }
                    else
                    {
                        model.FixAirspace = true;
                        model.FixAirspace = false;
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Signature.WorkPad
{
    /// <summary>
    /// Progress pane of the 签章 page, shown while the project's Word documents (示范文本, 答疑文件) are
    /// converted to PDF beside them and the files the tabs open are made from them (SealFiles). It then
    /// lists the files to sign through the page model (TableItems), closes itself (BarVisible = false)
    /// and sets 签章/文件是否已转换: closing writes 发布标书/是否已签章, and that edit clears the flag.
    /// </summary>
    public class ProgressBarWin : UserControl
    {
        private readonly SignaturePad.Model model;

        public ObservableCollection<NavBar> TableItems { get; private set; }

        public ProgressBarWin(SignaturePad.Model model)
        {
            this.model = model;
            TableItems = new ObservableCollection<NavBar>();
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(new TextBlock { Text = "正在转换PDF文件，请稍候……", Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 300, Height = 16 });
            Content = panel;
            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(Convert), DispatcherPriority.Background);
        }

        private void Convert()
        {
            try
            {
                var wordDir = GEB7ServiceManager.SlnService.CurrentSln.WordDir;
                foreach (var dir in new[] { Path.Combine(wordDir, "示范文本"), Path.Combine(wordDir, "答疑文件") })
                {
                    if (!Directory.Exists(dir))
                    {
                        continue;
                    }
                    foreach (var file in Directory.GetFiles(dir, "*.doc*", SearchOption.AllDirectories))
                    {
                        var ext = Path.GetExtension(file).ToLower();
                        if (ext == ".doc" || ext == ".docx")
                        {
                            DocumentHelper.SaveAs(file, Path.ChangeExtension(file, ".pdf"));
                            DocumentHelper.CloseFile(file);
                        }
                    }
                }
                SealFiles.Make(wordDir);
                model.TableItems.Clear();
                model.LoadFile();
                TableItems = new ObservableCollection<NavBar>(model.TableItems);
                model.BarVisible = false;
                new DataModel("签章/文件是否已转换").SetValue("Value", bool.TrueString);
                return;
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("ProgressBarWin:" + ex.Message);
            }
            model.BarVisible = false;
        }
    }
}

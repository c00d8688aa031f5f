/*
 * Lets the user pick an .MBS file and copies it into a fixed folder under the current solution's
 * working directory, replacing whatever that folder held. The nested Model is the DataContext and
 * carries the button caption and status message that the view binds to. The constructor builds the
 * model, binds it, then calls InitData. InitData reads the 是否导入 and FilePath keys that
 * Button_Click writes with SetValue, so the captions reflect an earlier import.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using System.IO;
using DALMELIO.Core.Controls.MessageBox;
using Microsoft.Win32;

namespace DALMELIO.BIM.WorkPad
{
    /// <summary>
    /// BIMFile.xaml 的交互逻辑
    /// </summary>
    public partial class BIMFile : UserControl
    {
        public class Model:DataModel
        {
            string btnText = "导入BIM文件";
            public string BtnText
            {
                get { return btnText; }
                set { SetProperty(ref btnText, value, "BtnText"); }
            }

            string messageInfo;
            public string MessageInfo
            {
                get { return messageInfo; }
                set { SetProperty(ref messageInfo, value, "MessageInfo"); }
            }
            public Model(string path):base(path)
            {
            }
        }

        Model model;
        public BIMFile()
        {
            InitializeComponent();
            // The model must exist before InitData runs, since InitData writes its captions.
            model = new Model("BIM文件");
            this.DataContext = model;
            InitData();
        }

        void InitData()
        {
            if(model.GetValueAsBoolean("是否导入"))
            {
                model.BtnText = "重新导入BIM文件";
                model.MessageInfo = "已导入文件: " + model.GetValue("FilePath");
            }
        }

        #region 文件选择事件定义

        /// <summary>
        /// 选择BIM文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "BIM文件(*.MBS;)|*.MBS;";

            if (dlg.ShowDialog() == true)
            {
                // Takes the text after the last dot, so C:\a.b.mbs gives mbs. A name with no dot
                // yields the whole name, because LastIndexOf returns -1.
                string sExt = dlg.FileName.Substring(dlg.FileName.LastIndexOf(".") + 1, dlg.FileName.Length - dlg.FileName.LastIndexOf(".") - 1);

                if (!string.Equals(sExt, "MBS", StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show("您导入的BIM文件格式不正确，请重试！","温馨提示：");
                    return;
                }

                //创建专案下的BIM文件夹

                string sPath = Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, "示范文本", "投标", "BIM文件");
                                

                // Clearing the folder keeps only the new copy and lets File.Copy succeed, since it
                // throws when the target file already exists.
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                else
                {
                    //删除文件之前先删除文件夹
                    Directory.Delete(sPath, true);
                    Directory.CreateDirectory(sPath);
                }

                string dirPath = Path.Combine(sPath, "BIM文件.MBS");

                File.Copy(dlg.FileName, dirPath);

                model.MessageInfo = "已导入文件: " + dlg.FileName;
                model.BtnText = "重新导入BIM文件";
                // These are the keys InitData checks, and FilePath stores the source path, not the
                // copied one.
                model.SetValue("是否导入", bool.TrueString);
                model.SetValue("FilePath", dlg.FileName);

                MessageInfo.ShowSuccessInfo("BIM文件" + dlg.FileName + "导入成功！", "");
            }


        }
        #endregion
    }
}

/*
 * Shows the response-file sample texts: the control's data context is a private model whose viewer
 * points at a sample folder under the current solution's word directory, or at the sample root
 * when that folder is absent.
 */
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace DALMELIO.Template.WorkPad
{
  /// <summary>
  /// ResponseView.xaml 的交互逻辑
  /// </summary>
  public partial class ResponseView : System.Windows.Controls.UserControl
  {
    public ResponseView()
    {
      InitializeComponent();
      Model m = new Model();//初始化DataModel
      this.DataContext = m;
    }

    #region 读取管理文件

    private class Model : DALMELIO.Core.ViewModels.DataModel
    {
      /// <summary>
      /// Cached viewer, built on the first read of CommonViewer and reused on every later read.
      /// </summary>
      private CommonViewer commonView;

      public Model() : base(null) { }

      #region 封装



      public CommonViewer CommonViewer
      {
        get
        {
          var RelativePath = "示范文本/响应文件";
          //示范文本
          var tree = new DALMELIO.Core.ViewModels.DataModel("示范文本/投标/响应文件");
          // If the response folder is missing under the word directory, the viewer is rooted at
          // the top-level sample folder instead.
          if (tree == null || !Directory.Exists(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, RelativePath)))
          {
            tree = new DALMELIO.Core.ViewModels.DataModel("示范文本");
            RelativePath = "示范文本";
          }

          if (this.commonView == null && tree != null)
          {
            this.commonView = new CommonViewer(RelativePath, "示范文本/投标/响应文件", "响应文件");
          }
          return this.commonView;
        }
        set
        {
          this.SetProperty(ref commonView, value);
        }
      }
      #endregion
    }
    #endregion
  }
}

/*
 * Shows the technical-bid cover sample text in the same way: a private model lazily builds one
 * viewer for the bid's cover folder under the current solution's word directory, falling back to a
 * cover folder directly under the sample root.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Template.WorkPad
{
  /// <summary>
  /// TechnicalBidCoverView.xaml 的交互逻辑
  /// </summary>
  public partial class TechnicalBidCoverView : System.Windows.Controls.UserControl
  {
    public TechnicalBidCoverView()
    {
      InitializeComponent();
      Model m = new Model();
      this.DataContext = m;//初始化DataModel
    }

    private class Model : DALMELIO.Core.ViewModels.DataModel
    {
      private CommonViewer commonView;

      public Model() : base(null) { }

      #region

      public CommonViewer CommonViewer
      {
        get
        {
          var RelativePath = "示范文本/投标/技术标封面";
          //示范文本
          DataModel tree = new DataModel("示范文本/投标/技术标封面");
          // The folder test runs on every read, yet only the first read decides the viewer's path,
          // since later reads return the cached one.
          if (tree == null || !Directory.Exists(Path.Combine(GEB7ServiceManager.SlnService.CurrentSln.WordDir, RelativePath)))
          {
            tree = new DataModel("示范文本/技术标封面");
            RelativePath = "示范文本/技术标封面";
          }
          if (this.commonView == null && tree != null)
          {
            this.commonView = new CommonViewer(RelativePath, "示范文本/投标/技术标封面", "技术标封面");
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
  }
}

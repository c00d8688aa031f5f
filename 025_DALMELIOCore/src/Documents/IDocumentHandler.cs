using System.Windows.Controls;

namespace DALMELIO.Core.Documents
{
    /// <summary>
    /// 文档处理接口
    /// </summary>
    public interface IDocumentHandler
    {
        /// <summary>
        /// 加载文档
        /// </summary>
        /// <param name="opt">文档来源</param>
        /// <returns>true：成功 false：失败</returns>
        bool Load(Options opt);

        /// <summary>
        /// 重新加载文档，重制文档状态（如：撤销已做的操作）
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool ReLoad();

        /// <summary>
        /// 另存为
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool SaveAs(string dest);

        /// <summary>
        /// 保存文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Save();
        /// <summary>
        /// 关闭文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Close();

        /// <summary>
        /// 打印文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Print();

        /// <summary>
        /// 跳转到指定位置
        /// </summary>
        /// <param name="dest">参数</param>
        /// <returns>true：成功 false：失败</returns>
        bool GoTo(object dest);

        /// <summary>
        /// 跳转到指定页
        /// </summary>
        /// <param name="page">页码</param>
        /// <returns>true：成功 false：失败</returns>
        bool GoToPage(int page);

        /// <summary>
        /// 改变展示文档界面的状态，预览或编辑
        /// </summary>
        /// <param name="state">预览或编辑</param>
        /// <returns>true：成功 false：失败</returns>
        bool ChangeViewerState(ViewerState state);


        /// <summary>
        /// 章的数量
        /// </summary>
        int GetSealCount();


        /// <summary>
        /// 获取展示控件
        /// </summary>
        /// <returns>界面对象</returns>
        UserControl GetViewer();
    }
}

using DALMELIO.Core.ViewModels;
using System.Windows.Controls;

namespace DALMELIO.Core.Documents2
{
    /// <summary>
    /// 文档处理接口
    /// </summary>
    public interface IDocumentProvider
    {
        /// <summary>
        /// 加载文档
        /// </summary>
        /// <param name="file">文档来源</param>
        void Open(string file, BaseDataModel model);
        /// <summary>
        /// 获取展示控件
        /// </summary>
        /// <returns>界面对象</returns>
        UserControl GetViewer(string file);

        /// <summary>
        /// 重新加载文档，重制文档状态（如：撤销已做的操作）
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool ReLoad(string file);

        /// <summary>
        /// 另存为
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool SaveAs(string src, string dest);

        /// <summary>
        /// 保存文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Save(string file);
        /// <summary>
        /// 关闭文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Close(string file);

        /// <summary>
        /// 打印文档
        /// </summary>
        /// <returns>true：成功 false：失败</returns>
        bool Print(string file);

        /// <summary>
        /// 跳转到指定位置
        /// </summary>
        /// <param name="dest">参数</param>
        /// <returns>true：成功 false：失败</returns>
        bool GoTo(string file, object dest);

        /// <summary>
        /// 跳转到指定页
        /// </summary>
        /// <param name="page">页码</param>
        /// <returns>true：成功 false：失败</returns>
        bool GoToPage(string file, int page);


        /// <summary>
        /// 释放资源
        /// </summary>
        bool Dispose();
    }
}

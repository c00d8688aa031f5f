/*
 * Builds views for page models through ViewLocator. Each method checks that the view exists and
 * has the expected WPF type, and throws G7Exception naming the page otherwise.
 */
using System;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region WPF扩展
        /// <summary>
        /// 创建页面
        /// </summary>
        /// <param name="pagemodel"></param>
        /// <returns></returns>
        public static UserControl CreatePage(WpfPageModel pagemodel)
        {
            // AutoWireViewModel locates and wires the view; a null result means no view was found
            // for this model.
            var view = ViewLocator.AutoWireViewModel(pagemodel);
            // The error text names the page from the model's type name passed through
            // TrimEnd("Model").
            if (view == null) throw new G7Exception($"没有页面{pagemodel.GetType().Name.TrimEnd("Model")}。");
            if (!(view is UserControl)) throw new G7Exception($"{pagemodel.GetType().Name.TrimEnd("Model")}不是UserControl类型。");
            return view as UserControl;
        }
        /// <summary>
        /// 创建窗口
        /// </summary>
        /// <param name="pagemodel"></param>
        /// <returns></returns>
        public static System.Windows.Window CreateWindow(WpfPageModel pagemodel)
        {
            // Same as CreatePage, except that the resulting view must be a Window.
            var view = ViewLocator.AutoWireViewModel(pagemodel);
            if (view == null) throw new G7Exception($"没有页面{pagemodel.GetType().Name.TrimEnd("Model")}。");
            if (!(view is System.Windows.Window)) throw new G7Exception($"{pagemodel.GetType().Name.TrimEnd("Model")}不是Window类型。");
            return view as System.Windows.Window;
        }
        #endregion
    }
}

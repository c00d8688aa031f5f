/*
 * Keeps the state of a page that hosts a Browser control: the control itself, a file path and a
 * closed flag. View and FilePath raise change notification through SetProperty, while IsCloseed
 * does not.
 */
using DALMELIO.Core.ViewModels;
using DALMELIO.Html.Controls;

namespace DALMELIO.Html
{
    public class HtmlModel : ViewModel
    {
        private bool _isCloseed = false;

        // 是否关闭
        public bool IsCloseed
        {
            get { return _isCloseed; }
            set { _isCloseed = value; }
        }

        // 单页面列表主体控件
        private Browser _view;

        public Browser View
        {
            get { return _view; }
            set
            {
                SetProperty(ref _view, value);
            }
        }

        public HtmlModel()
        {
            // The Browser is created here so that View holds a control before any caller assigns
            // one.
            _view = new Browser();
        }

        private string _filePath = string.Empty;
        public string FilePath
        {
            get { return _filePath; }
            set { SetProperty(ref _filePath, value); }
        }
    }
}

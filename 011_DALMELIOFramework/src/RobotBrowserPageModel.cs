/*
 * View model for a window that shows a web page. The constructor sets the title, defaulting to the
 * online customer service caption, and creates a Browser that loads the given URL right away.
 * Title and Browser raise change notifications only when the value really changes, and
 * SumErrorCount reports zero because there is nothing to validate.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 机器人页面模型
    /// </summary>
    public class RobotBrowserPageModel : WpfPageModel
    {
        private string _Title;
        private Browser _Browser;

        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal))
                    return;
                _Title = value;
                RaisePropertyChanged("Title");
            }
        }


        public Browser Browser
        {
            get { return _Browser; }
            set
            {
                if (Equals(_Browser, value))
                    return;
                _Browser = value;
                RaisePropertyChanged("Browser");
            }
        }

        public RobotBrowserPageModel(string roboturl, string title = "在线客服")
        {
            Title = title;
            Browser = new Browser();
            Browser.LoadUrl(roboturl);
        }

        public override int SumErrorCount()
        {
            return 0;
        }

     
    }
}

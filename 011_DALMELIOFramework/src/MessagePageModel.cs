/*
 * Page model that shows a list of message strings in an embedded Browser, with change notification
 * on the Browser property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DALMELIO.Framework {
    public class MessagePageModel : WpfPageModel {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Browser _browser;
        public Browser Browser {
            get { return _browser; }
            set {
                if (object.Equals(this._browser, value)) { return; }
                this._browser = value;
                this.RaisePropertyChanged("Browser");
            }
        }
        

        public MessagePageModel(List<String> list) {
            this.Browser = new Browser();

            // Content that already contains a closing html tag, in any letter case, is loaded as
            // is. Anything else is wrapped in a minimal page with a title, charset and font
            // styling.
            var content = list.Join("<br/>");
            if (content.ToLower().Contains("</html>")) this.Browser.LoadHtml(content);
            else this.Browser.LoadHtml(String.Format("<HTML><HEAD><TITLE> 通知 </TITLE><meta charset=\"UTF-8\"></HEAD><BODY style='font-size:13px;line-height:170%;font-family:\"Microsoft YaHei\",微软雅黑,sans-serif;'>{0}</BODY></HTML>", content));
        }

        /// <summary>
        /// A message page adds no errors to the count.
        /// </summary>
        public override Int32 SumErrorCount() {
            return 0;
        }
    }
}

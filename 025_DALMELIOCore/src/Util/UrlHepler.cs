/*
 * Splits a URL into its base and query parameters, and appends a key=value pair to a URL; neither
 * method decodes or encodes anything.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace DALMELIO.Core.Util
{
    public class UrlHepler
    {
        public static void ParseUrl(string url, out string baseUrl, out NameValueCollection nvc)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            nvc = new NameValueCollection();
            baseUrl = "";

            if (url == "")
                return;

            int questionMarkIndex = url.IndexOf('?');

            if (questionMarkIndex == -1)
            {
                baseUrl = url;
                return;
            }
            baseUrl = url.Substring(0, questionMarkIndex);
            // A trailing '?' leaves the base without it and no parameters.
            if (questionMarkIndex == url.Length - 1)
                return;
            string ps = url.Substring(questionMarkIndex + 1);

            // 开始分析参数对    
            Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            // A pair needs a name of word characters and a non-empty value, so "id=5&x=&n=a"
            // yields id=5 and n=a; repeated names add further values under the same key.
            MatchCollection mc = re.Matches(ps);

            foreach (Match m in mc)
            {
                nvc.Add(m.Result("$2"), m.Result("$3"));
            }
        }

        public static string AppentParameter(string url, string key, string value)
        {

            if (url == null)
                throw new ArgumentNullException("url");

            string baseUrl = url;
            // The separator depends only on whether a '?' is present: "p" gives "p?k=v", and
            // "p?a=1" gives "p?a=1&k=v".
            if (url.IndexOf('?') == -1)
                baseUrl += "?";
            else
                baseUrl += "&";
            baseUrl = baseUrl + key + "=" + value;

            return baseUrl;
        }
    }
}

/*
 * Sends JSON POST requests and returns the response body as text, checking first that Windows
 * reports an internet connection and logging both request and response. One helper parses a single
 * reply into a JObject. The three polling helpers repeat the same POST once a second and parse
 * each reply, stopping when a digest matches an expected MD5, an envelope's encrypted secret is in
 * a given list, or a status equals a wanted value. Each polling loop throws when the reply's
 * channelStatus equals the caller's cancel value, or once more than 30 seconds have passed since
 * the first request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;


namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public static class HtmlRequstHelper
    {
        /// <summary>
        /// Windows API call that reports whether any internet connection is present; both arguments
        /// are passed as zero.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// When headData is not empty, it is sent unchanged as the Authorization header value.
        /// </summary>
        public static string PostUrl(string url, string postData, string headData = "")
        {
            if (!InternetGetConnectedState(0, 0))
            {
                throw new NetworkException("网络异常，请检查！");
            }
            // Tag pairing each request log line with its response log line: thread 7 gives "7-"
            // followed by a 17-digit millisecond timestamp.
            string tmpLogUuid = $"{System.Threading.Thread.CurrentThread.ManagedThreadId}-{DateTime.Now.ToString("yyyyMMddHHmmssfff")}";
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "post";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Referer = "";
            if (!string.IsNullOrEmpty(headData))
            {
                httpWebRequest.Headers.Add("Authorization", headData);
            }
            byte[] paramBytes = Encoding.UTF8.GetBytes(postData);
            // ContentLength counts UTF-8 bytes, not characters, so a three-byte character adds 3.
            // It must be set before the request stream is opened.
            httpWebRequest.ContentLength = paramBytes.Length;
            System.IO.Stream stream = httpWebRequest.GetRequestStream();
            Debug.WriteLine($"WebRequest[{tmpLogUuid}:{url}]请求数据：{postData}");
            Core.GEB7Logger.Debug($"WebRequest[{tmpLogUuid}:{url}]请求数据：{postData}");
            stream.Write(paramBytes, 0, paramBytes.Length);
            // Closing the stream ends the body before GetResponse sends the request and waits for
            // the reply.
            stream.Close();
            // GetResponse throws a WebException for non-success HTTP statuses, so those reach the
            // caller instead of returning a body.
            using (var response = httpWebRequest.GetResponse())
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        var responseData = sr.ReadToEnd();
                        string responseString = responseData.ToString();
                        Debug.WriteLine($"WebRequest[{tmpLogUuid}:{url}]响应数据：{responseString}");
                        Core.GEB7Logger.Debug($"WebRequest[{tmpLogUuid}:{url}]响应数据：{responseString}");
                        return responseString;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Makes one request with no Authorization header and no polling.
        /// </summary>
        public static Object HtmlRequestForQRCodeStatus(string url, string postData)
        {
            var responseString = PostUrl(url, postData);
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(responseString);
            return result;
        }

        /// <summary>
        /// Returns the last parsed reply, either when data.fileDigest equals fileMD5 or on the
        /// early break below. isSuccess starts as "0", so a null reply keeps polling.
        /// </summary>
        public static Object HtmlRequestForSignOnlyDynamic(string url, string postData, string fileMD5, string headData = "", string channelStatus = "")
        {
            dynamic result = null;
            var isSuccess = "0";
            string status = "0";
            var start = DateTime.Now;
            while (true)//查询验签结果
            {
                var responseString = PostUrl(url, postData, headData);
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(responseString);
                if (null != result)
                {
                    // A nonzero code or missing data returns that reply without an exception, so
                    // callers must check code themselves.
                    if (result.code != 0 || result.data == null)
                    {
                        break;
                    }
                    isSuccess = result.data.fileDigest;
                    if (!string.IsNullOrEmpty(channelStatus))
                    {
                        status = result.data.channelStatus;
                        // The cancel check runs before the digest comparison, so a reply that both
                        // matches and shows cancellation throws.
                        if (status == channelStatus) throw new Exception("用户撤销操作！");
                    }
                }
                if (isSuccess == fileMD5)
                {
                    break;
                }
                // The clock starts before the first request and is checked only after a
                // non-matching reply. A request sent at 29 seconds can still succeed, giving about
                // 31 attempts in total.
                var spend = DateTime.Now.Subtract(start);
                if (spend.TotalSeconds > 30) throw new Exception("操作超时，请重试！");
                Thread.Sleep(1000);
            }
            return result;
        }

        /// <summary>
        /// Returns the UTF-8 text of the first matching envelope's base64 secret. The empty string
        /// comes back only when the loop breaks on a nonzero code or missing data.
        /// </summary>
        public static string HtmlRequestForDecodeDynamic(string url, string postData, List<string> encryptedSecrets, string headData = "", string channelStatus = "")
        {
            dynamic result = null;
            string status = "0";
            var start = DateTime.Now;
            while (true)
            {
                var responseString = PostUrl(url, postData, headData);
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(responseString);
                if (null != result)
                {
                    if (result.code != 0 || result.data == null)
                    {
                        break;
                    }
                    if (result.data["envelopeInfos"] != null)
                    {
                        // An envelope matches when its encryptedSecret is in the list and success
                        // prints as "True", which is how a JSON true value converts to a string.
                        foreach (var item in result.data["envelopeInfos"])
                        {
                            var encryptedSecret = item["encryptedSecret"];
                            if (encryptedSecrets.Contains(encryptedSecret.ToString()) && item["success"].ToString().Equals("True"))
                            {
                                return Encoding.UTF8.GetString(Convert.FromBase64String(item["secret"].ToString()));
                            }
                        }

                        // Cancellation is checked only when envelopeInfos is present and none of
                        // the envelopes matched.
                        if (!string.IsNullOrEmpty(channelStatus))
                        {
                            status = result.data.channelStatus;
                            if (status == channelStatus) throw new Exception("用户撤销操作！");
                        }
                    }
                }
                var spend = DateTime.Now.Subtract(start);
                if (spend.TotalSeconds > 30) throw new Exception("操作超时，请重试！");
                Thread.Sleep(1000);
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike the other polling helpers, this one ignores code. Only missing data ends the loop
        /// early.
        /// </summary>
        public static Object HtmlRequestForDynamic(string url, string postData, string sucessStatus, string headData = "", string channelStatus = "")
        {
            dynamic result = null;
            string status = "0";
            var start = DateTime.Now;
            // Polls every second until the status matches or data is missing; the caller's cancel
            // status or 30 seconds from the first request end it with an exception.
            while (true)
            {
                var responseString = PostUrl(url, postData, headData);
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(responseString);
                if (null != result)
                {
                    if (result.data == null)
                    {
                        break;
                    }
                    if (!string.IsNullOrEmpty(channelStatus) && (string)result.data.channelStatus == channelStatus) throw new Exception("用户撤销操作！");
                    // If a reply parses to null, status keeps its previous value for the
                    // comparison below.
                    status = result.data?.status;
                }
                if (status == sucessStatus)
                {
                    break;
                }
                if (DateTime.Now.Subtract(start).TotalSeconds > 30) throw new Exception("操作超时，请重试！");
                Thread.Sleep(1000);
            }
            return result;
        }
    }
}

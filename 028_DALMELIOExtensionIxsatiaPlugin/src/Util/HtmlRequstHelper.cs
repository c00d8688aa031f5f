/*
 * Sends signed multipart POST requests to a configured service URL and polls that service until it
 * reports success. PostUrl is the single transport: it checks for an Internet connection, copies
 * the routing and signing fields of a PostParam into request headers, sends businessData as the
 * only form field, and returns the response body as a string. Each HtmlRequest...Dynamic method
 * calls PostUrl repeatedly with the same PostParam and deserializes the JSON into its own
 * PostReturn type. It returns once code is 200, waits one second between attempts and throws after
 * about 60 seconds. The QR status method instead makes one attempt per call and leaves the looping
 * to its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using DALMELIO.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static DALMELIO.Extension.Ixsatia.Plugin.Util.StatusHelper;
using DALMELIO.Extension.Ixsatia.Plugin;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;


namespace DALMELIO.Extension.Ixsatia.Plugin.Util
{
    public static class HtmlRequstHelper
    {
        /// <summary>
        /// WinINet call used only by PostUrl, which passes 0 for both arguments and looks only at
        /// the returned bool.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);
        /// <summary>
        /// 通过post请求与服务器交互
        /// </summary>
        /// <param name="postParam"></param>
        /// <returns></returns>
        public static string PostUrl(PostParam postParam, bool thowerEx = true)
        {
            GEB7Logger.Debug(string.Format("PostUrl:[{0}", postParam.serviceIni.serviceUrl));
            // This check sits before the try block, so a NetworkException reaches the caller even
            // when thowerEx is false.
            if (!InternetGetConnectedState(0, 0)) //0代表本机没有连接Internet
            {
                throw new NetworkException("网络异常，请检查！");
            }
            // Tag used only in the response log line: the managed thread id, a dash, then a
            // timestamp to the millisecond, so replies logged from different threads can be told
            // apart.
            string threadId = string.Format("{0}-{1}", Thread.CurrentThread.ManagedThreadId, DateTime.Now.ToString("yyyyMMddHHmmssfff"));


            HttpWebRequest WebRequestObject = (HttpWebRequest)WebRequest.Create(postParam.serviceIni.serviceUrl);

            // Only one form field is sent; every other PostParam value travels as a header below.
            Dictionary<string, string> pParams = new Dictionary<string, string>();
            pParams.Add("businessData", postParam.businessData);

            // ContentType and the delimiter byte arrays below are all built from this one value,
            // so they must stay in step.
            string boundary = @"---------------" + DateTime.Now.Ticks.ToString("x");
            WebRequestObject.Method = "post";
            WebRequestObject.Headers.Add("ServiceCode", postParam.serviceCode);
            WebRequestObject.Headers.Add("FeatureCode", postParam.featureCode);
            WebRequestObject.Headers.Add("Version", postParam.serviceIni.version);
            WebRequestObject.Headers.Add("Authorization", postParam.authorization);
            WebRequestObject.Headers.Add("Timestamp", postParam.timestamp);
            WebRequestObject.Headers.Add("Nonce", postParam.nonce);
            WebRequestObject.Headers.Add("TradingSystemCode", postParam.serviceIni.tradingSystemCode);
            WebRequestObject.Headers.Add("Signature", postParam.signature);
            WebRequestObject.ContentType = "multipart/form-data; boundary=" + boundary;
            // Each part opens with --boundary and the body closes with --boundary--; these bytes
            // are plain ASCII, so mixing ASCII and UTF-8 encoders gives the same bytes.
            byte[] itemBoundaryBytes = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] endBoundaryBytes = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
            byte[] LRBytes = Encoding.UTF8.GetBytes("\r\n");
            try
            {
                using (MemoryStream postMS = new MemoryStream())
                {
                    // For businessData "abc" and boundary B the body is the line --B, then
                    // Content-Disposition: form-data; name="businessData", an empty line, abc, and
                    // finally --B--, each line ending in CRLF.
                    string pHeaderTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}\r\n";
                    foreach (string pKey in pParams.Keys)
                    {
                        byte[] pHeaderBytes = Encoding.UTF8.GetBytes(string.Format(pHeaderTemplate, pKey, pParams[pKey]));
                        postMS.Write(itemBoundaryBytes, 0, itemBoundaryBytes.Length);
                        postMS.Write(pHeaderBytes, 0, pHeaderBytes.Length);
                    }
                    postMS.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                    // ContentLength must be set before GetRequestStream is called, and it must
                    // equal the whole body, which is why the body is first built in memory.
                    WebRequestObject.ContentLength = postMS.Length;
                    // Writing left the position at the end, so it is rewound before the buffer is
                    // copied into an array.
                    postMS.Position = 0;
                    Byte[] bytes = new byte[postMS.Length];
                    postMS.Read(bytes, 0, bytes.Length);

                    using (Stream PostStrem = WebRequestObject.GetRequestStream())
                    {
                        PostStrem.Write(bytes, 0, bytes.Length);

                        // GetResponse sends the request and throws WebException for error status
                        // codes such as 4xx or 5xx, which the catch below handles.
                        using (WebResponse WebResponseObject = WebRequestObject.GetResponse())
                        {
                            using (StreamReader Reader = new StreamReader(WebResponseObject.GetResponseStream(), Encoding.UTF8))
                            {

                                string ResponseContent = Reader.ReadToEnd();
                                string strResult = ResponseContent.ToString();
                                GEB7Logger.Debug(string.Format("WebRequest[{0}:{1}]响应数据：{2}", threadId, postParam.serviceIni.serviceUrl, strResult));
                                return strResult;
                            }
                        }
                    }
                }
            }
            catch (WebException e)
            {
                // With thowerEx true (the default) the WebException propagates and ends any
                // polling loop at once; with false the server's error body is returned like a
                // normal reply, so the caller can read its JSON code.
                if (thowerEx)
                {
                    throw e;
                }
                else
                {
                    Stream webRespStream = e.Response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(webRespStream, Encoding.UTF8))
                    {

                        string ResponseContent = reader.ReadToEnd();
                        return ResponseContent;
                    }
                }

            }
        }

        /// <summary>
        /// 动态等待服务器响应，获取二维码的状态
        /// </summary>
        /// <returns></returns>
        public static bool HtmlRequestForPollingQrStatusDynamic(PostParam postParam)
        {
            PostReturn_PollingQrStatus postReturn = null;

            // One attempt per call: the result is true only for code 200 with the confirmed status
            // below.
            string respStr = HtmlRequstHelper.PostUrl(postParam);

            postReturn = JsonConvert.DeserializeObject<PostReturn_PollingQrStatus>(respStr);

            if (postReturn != null)
            {
                //获取信息
                if (postReturn.code == 200)
                {
                    //扫描结果：01未扫描，02已扫描，03已确认
                    if (postReturn.data.scannedStatus == "03")
                    {
                        return true;
                    }
                }
            }
            // Any other reply, including an empty body that deserializes to null, waits one second
            // before returning false, so a caller looping on this method sends about one request
            // per second.
            Thread.Sleep(1000);
            return false;
        }



        /// <summary>
        /// 动态等待服务器响应，获取身份信息
        /// </summary>
        /// <returns></returns>
        public static PostReturn_LoginInfo HtmlRequestForLoginInfoDynamic(PostParam postParam)
        {
            PostReturn_LoginInfo postReturn = null;

            // The timer starts once per call; the limit is checked only after a request, so the
            // total can pass 60 seconds by one sleep plus one request.
            DateTime startTime = DateTime.Now;
            while (true)
            {
                string respStr = HtmlRequstHelper.PostUrl(postParam);

                postReturn = JsonConvert.DeserializeObject<PostReturn_LoginInfo>(respStr);

                // A null result, as from an empty body, counts like a non-200 code and leads to
                // another attempt after the sleep.
                if (postReturn != null)
                {
                    if (postReturn.code == 200)
                        return postReturn;
                }
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");

                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// 动态等待服务器响应，获取签名值
        /// </summary>
        /// <returns></returns>
        public static PostReturn_SignatureValue HtmlRequestForSignatureValueDynamic(PostParam postParam)
        {
            // Same loop as HtmlRequestForLoginInfoDynamic, with the reply typed as
            // PostReturn_SignatureValue.
            PostReturn_SignatureValue postReturn = null;

            DateTime startTime = DateTime.Now;
            while (true)
            {
                string respStr = HtmlRequstHelper.PostUrl(postParam);
                postReturn = JsonConvert.DeserializeObject<PostReturn_SignatureValue>(respStr);

                if (postReturn != null)
                {
                    if (postReturn.code == 200)
                        return postReturn;
                }
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");
                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// 动态等待服务器响应，获取出示的签章信息
        /// </summary>
        /// <returns></returns>
        public static PostReturn_SignInfo HtmlRequestForSignInfoDynamic(PostParam postParam)
        {
            // Same loop as HtmlRequestForLoginInfoDynamic, with the reply typed as
            // PostReturn_SignInfo.
            PostReturn_SignInfo postReturn = null;

            DateTime startTime = DateTime.Now;
            while (true)
            {
                string respStr = HtmlRequstHelper.PostUrl(postParam);
                postReturn = JsonConvert.DeserializeObject<PostReturn_SignInfo>(respStr);

                if (postReturn != null)
                {
                    if (postReturn.code == 200)
                    {
                        return postReturn;
                    }
                }
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");

                Thread.Sleep(1000);
            }
        }

        public static PostReturn_EncryptInfo HtmlRequestForEncryptInfoDynamic(PostParam postParam)
        {
            // Same loop as HtmlRequestForLoginInfoDynamic, with the reply typed as
            // PostReturn_EncryptInfo.
            PostReturn_EncryptInfo postReturn = null;

            DateTime startTime = DateTime.Now;
            while (true)
            {
                string respStr = HtmlRequstHelper.PostUrl(postParam);

                postReturn = JsonConvert.DeserializeObject<PostReturn_EncryptInfo>(respStr);

                if (postReturn != null)
                {
                    if (postReturn.code == 200)
                        return postReturn;
                }
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");

                Thread.Sleep(1000);
            }
        }

        public static PostReturn_EncryptionStrTo HtmlRequestForEncryptionStrToDynamic(PostParam postParam)
        {
            // Same loop as HtmlRequestForLoginInfoDynamic, with the reply typed as
            // PostReturn_EncryptionStrTo.
            PostReturn_EncryptionStrTo postReturn = null;

            DateTime startTime = DateTime.Now;
            while (true)
            {
                string respStr = HtmlRequstHelper.PostUrl(postParam);

                postReturn = JsonConvert.DeserializeObject<PostReturn_EncryptionStrTo>(respStr);

                if (postReturn != null)
                {
                    if (postReturn.code == 200)
                        return postReturn;
                }
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");

                Thread.Sleep(1000);
            }
        }

        public static  PostReturn_GetDecryptInfo HtmlRequestForGetDecryptInfoDynamic(PostParam postParam)
        {
            PostReturn_GetDecryptInfo postReturn = null;

            DateTime startTime = DateTime.Now;
            while (true)
            {
                // Here the 60-second check comes first, so no request is started once the limit
                // has passed.
                if ((DateTime.Now - startTime).TotalSeconds > 60)
                    throw new Exception("操作超时，请重试！");

                // With thowerEx false an HTTP error status returns its body instead of throwing,
                // and the code check below turns that into another attempt.
                string respStr = HtmlRequstHelper.PostUrl(postParam, false);

                dynamic jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject(respStr);

                // Reads code from the untyped JSON tree first; any value other than 200 waits one
                // second and retries before the typed deserialization is tried.
                if (jsonObject != null && jsonObject["code"].ToObject<int>() != 200)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                postReturn = JsonConvert.DeserializeObject<PostReturn_GetDecryptInfo>(respStr);
                // Success also needs a non-empty data list: a 200 reply with data null or [] waits
                // one second and polls again.
                if (postReturn != null && postReturn.data != null && postReturn.data.Count > 0)
                {
                    if (postReturn != null)
                    {
                        if (postReturn.code == 200)
                            return postReturn;
                    }
                }
                Thread.Sleep(1000);
            }
        }
    }
}

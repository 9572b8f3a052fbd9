/*
 * Sends HTTP requests and returns the response body as a string. PostRequest writes a UTF-8 JSON
 * body and decodes the reply using the charset named in the response's content type. GetRequest
 * and GetRequestOrError send bodiless GETs and pass the response content type back through a ref
 * argument. All three catch every exception. PostRequest and GetRequest signal failure with null,
 * while GetRequestOrError returns the exception message in place of a body.
 */
using System;
using System.Data;
using System.IO;
using System.Net;

namespace ObraRix.CommonFunction
{
    public class HttpWebRequestFun
    {
        /// <summary>
        /// 向指定的URL提交Post请求
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">参数格式：params={"personMobile":"00000000000","title":"sss","helper":"sss","serverEndTime":"2019-03-15","helpMessage":"","reward":"sss","personName":"sss"}</param>
        /// <returns></returns>
        public static string PostRequest(string url, string param)
        {
            try
            {
                HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                req.ContentType = "application/json";
                //获取请求参数字节流信息
                byte[] reqParamBytes = System.Text.Encoding.UTF8.GetBytes(param);
                // ContentLength must equal the byte count, not the character count, because UTF-8
                // takes several bytes for non-ASCII characters; if the two differ, HttpWebRequest
                // throws while the body is written.
                req.ContentLength = reqParamBytes.Length;
                // The request stream is closed before GetResponse, so the whole body has been sent
                // when the response is requested.
                using (Stream reqStream = req.GetRequestStream())
                {
                    reqStream.Write(reqParamBytes, 0, reqParamBytes.Length);
                }

                HttpWebResponse resp = req.GetResponse() as HttpWebResponse;
                //接收返回参数
                string encoding = resp.CharacterSet;
                // CharacterSet is the charset named in the Content-Type header; an empty or null
                // value falls back to UTF-8. Any other value goes to Encoding.GetEncoding, where an
                // unknown name throws and the catch below turns it into null.
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码  
                }
                string resParams = "";
                using (StreamReader reader = new StreamReader(resp.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding)))
                {
                    resParams = reader.ReadToEnd();
                }

                return resParams;
            }
            catch (Exception ex)
            {
                // Every failure ends here as null, including a bad URL and an error status, which
                // GetResponse throws on.
                return null;
            }
        }

        /// <summary>
        /// 向指定的URL提交Get请求
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="resContentType">响应的ContentType类型</param>
        /// <returns>返回响应内容</returns>
        public static string GetRequest(string url, ref string resContentType)
        {
            try
            {
                HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                req.ContentLength = 0;

                //获取相应信息
                string resStr = "";
                // Disposing the response releases the connection. resContentType is only assigned
                // once a response arrives, so on failure it keeps the caller's value.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    resContentType = resp.ContentType;
                    // With no encoding given, the reader detects a byte-order mark and otherwise
                    // reads UTF-8, ignoring any charset in the content type.
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        resStr = reader.ReadToEnd();
                    }
                }
                return resStr;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Sends the same request as GetRequest; only the failure path differs.
        /// </summary>
        public static string GetRequestOrError(string url, ref string resContentType)
        {
            try
            {
                HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                req.ContentLength = 0;

                //获取相应信息
                string resStr = "";
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    resContentType = resp.ContentType;
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        resStr = reader.ReadToEnd();
                    }
                }
                return resStr;
            }
            catch (Exception ex)
            {
                // Returns the exception text instead of null, so the caller gets a non-null string
                // on success and on failure.
                return ex.Message;
            }
        }
    }
}

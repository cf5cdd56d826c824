/*
 * Fetches a URL with System.Net.WebRequest and returns the whole body as text. Any exception, from
 * a malformed URL to a failed connection or read, becomes an empty string.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace AdbTools
{
    /// <summary>
    /// 网络请求，经过系统默认的代理（http_proxy）
    /// </summary>
    public static class Proxy
    {
        /// <summary>
        /// 发送GET请求，使用默认的代理
        /// </summary>
        /// <param name="url">请求的地址</param>
        /// <returns>返回的内容，请求失败时返回""</returns>
        public static string WebRequest(string url)
        {
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    // The body is decoded as UTF-8 whatever charset the response declares.
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Callers cannot tell a failed request from a reply whose body is empty.
                return "";
            }
        }
    }
}

using System.Net.Http;

namespace Robot.Framework.Utils
{
    /// <summary>
    /// HttpClient 的 POST 封装，用完调用 Closed 释放
    /// </summary>
    public class HttpPostHelper
    {
        private HttpClient client = new HttpClient();

        /// <summary>
        /// 同步提交数据，返回响应
        /// </summary>
        public HttpResponseMessage Post(string url, HttpContent content)
        {
            return client.PostAsync(url, content).Result;
        }

        /// <summary>
        /// 关闭并释放连接
        /// </summary>
        public void Closed()
        {
            client.Dispose();
        }
    }
}

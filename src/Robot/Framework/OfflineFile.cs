using Robot.Framework.Utils;
using System;
using System.Net;

namespace Robot.Framework
{
    /// <summary>
    /// Uploads an offline file to the server that the 0x012B reply names. One HTTP POST of the
    /// whole file: POST http://{ip}/?ver=5215&amp;ukey={token}&amp;filekey={md5}&amp;filesize={n}&amp;uin={QQ}
    /// (token and md5 as upper-case hex without spaces, port 80 as QQFile uses); any 2xx reply is
    /// success.
    /// </summary>
    internal class OfflineFile
    {
        private QQUser user;
        private IPAddress ip;
        private string token;
        private string md5;
        private byte[] fileData;

        /// <param name="token">0x012B上传令牌（十六进制）</param>
        /// <param name="md5">文件MD5（十六进制）</param>
        public OfflineFile(QQUser user, IPAddress ip, string token, string md5, byte[] fileData)
        {
            this.user = user;
            this.ip = ip;
            this.token = token;
            this.md5 = md5;
            this.fileData = fileData;
        }

        /// <summary>
        /// Returns true once the server has taken the whole file within timeout milliseconds.
        /// </summary>
        public bool Upload(int timeout)
        {
            try
            {
                // The hex strings come from ToHex, which separates bytes with spaces.
                string url = string.Format("http://{0}/?ver=5215&ukey={1}&filekey={2}&filesize={3}&uin={4}", ip, token.Replace(" ", ""), md5.Replace(" ", ""), fileData.Length, user.QQ);
                using (WebClient request = new HttpWebClient() { Timeout = timeout })
                {
                    request.Headers.Add("User-Agent", "QQClient");
                    request.UploadData(new Uri(url), "POST", fileData);
                }
                return true;
            }
            catch (Exception ex)
            {
                QQLog.Error("离线文件上传失败", ex);
            }
            return false;
        }
    }
}

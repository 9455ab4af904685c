/*
 * A WebClient that sends every HTTP request with user agent "QQClient", a 10-second timeout and a
 * Range header that starts at the Range property.
 */
using System;
using System.Net;

namespace Robot.Framework.Utils
{
    /// <summary>
    /// QQClient专用
    /// </summary>
    public class QQClientWebClient : WebClient
    {
        public int Range { get; set; }

        public QQClientWebClient() { 
            ServicePointManager.DefaultConnectionLimit = 255;
        }    
        
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);

            if (request is HttpWebRequest)
            {
                HttpWebRequest httpRequest = request as HttpWebRequest;
                httpRequest.ServicePoint.Expect100Continue = false;
                httpRequest.UserAgent = "QQClient";
                // AddRange with a non-negative int requests bytes from that offset to the end:
                // Range 1024 gives "bytes=1024-", and the default 0 gives "bytes=0-".
                httpRequest.AddRange(Range);
                httpRequest.Timeout = 10000;
            }

            return request;
        }
    }
}

/*
 * A WebClient that keeps one cookie container across requests, applies a timeout and remembers the
 * last response. GetWebRequest attaches the container and timeout to each HTTP request. Both
 * GetWebResponse overrides store the response in the response property, so callers can read its
 * headers after a call.
 */
using System;
using System.Net;
using System.Security.Authentication;

namespace Robot.Framework.Utils
{
    public class HttpWebClient : WebClient
    {
        private CookieContainer cookies;
        public int Timeout { get; set; }
        public System.Net.WebResponse response { get; set; }

        public HttpWebClient() { 
            // DefaultConnectionLimit is a process-wide ServicePointManager setting, so creating
            // any instance raises the limit for all HTTP traffic.
            ServicePointManager.DefaultConnectionLimit = 255;
            cookies = new CookieContainer();
        }

        /// <summary>
        /// Passing one container to several clients lets them share cookies.
        /// </summary>
        public HttpWebClient(CookieContainer cookies)
        {
            ServicePointManager.DefaultConnectionLimit = 255;
            this.cookies = cookies;
        }

        public CookieContainer Cookies
        {
            get { return cookies; }
            set { cookies = value; }
        }
     
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            response = base.GetWebResponse(request, result);        
            return response; 
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            response = base.GetWebResponse(request);
            return response;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);

            if (request is HttpWebRequest)
            {
                HttpWebRequest httpRequest = request as HttpWebRequest;
                httpRequest.ServicePoint.Expect100Continue = false;
                httpRequest.CookieContainer = cookies;                             
                // A Timeout of 0 counts as unset and is replaced by 30000 ms on the first request.
                // The property keeps that value afterwards.
                if (Timeout == 0) Timeout = 30000;
                httpRequest.Timeout = Timeout;              
            }

            return request;
        }      
    }
}

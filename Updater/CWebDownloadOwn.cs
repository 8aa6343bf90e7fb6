/*
 * A WebClient that gives every request it creates a timeout of Timeout milliseconds, by default
 * 60000 (one minute).
 */
using System.Net;

namespace Updater
{
    public class CWebDownloadOwn : WebClient
    {
        public int Timeout { get; set; }

        public CWebDownloadOwn() : this(60000) { }

        public CWebDownloadOwn(int timeout)
        {
            this.Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(System.Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                // The timeout is set only when the base class actually produced a request.
                request.Timeout = this.Timeout;
            }
            return request;
        }
    }
}

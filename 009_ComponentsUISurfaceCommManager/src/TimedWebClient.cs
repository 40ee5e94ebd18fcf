using System;
using System.Net;

namespace Components.UI.SurfaceCommManager
{
    /// <summary>
    /// A custom web client with a timeout property for adjusting long downloads.
    /// </summary>
    public class TimedWebClient : WebClient
    {
        /// <summary>
        /// The amount of time to wait before timing out.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Creates a webclient with default timeout to 10 minutes.
        /// </summary>
        public TimedWebClient()
        {
            // 600000 ms is 10 minutes.
            this.Timeout = 600000;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = base.GetWebRequest(address);
            // Applies the timeout to every request this client makes; the value is in
            // milliseconds.
            result.Timeout = this.Timeout;
            return result;
        }
    }
}

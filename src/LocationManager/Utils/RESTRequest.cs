using System;
using System.IO;
using System.Net;

namespace LocationManager.Utils
{
    /// <summary>
    /// One HTTP request that can be started again. Every start ends in exactly one call of the
    /// parser, on the thread that got the answer: with the status code and body of the response,
    /// also for an error status, or with ServiceUnavailable and no reader when no answer came.
    /// </summary>
    public class RESTRequest
    {
        public enum RestMethod { RestGet };

        public delegate void RestResultParser(StreamReader reader, HttpStatusCode resultCode, string resultDetails, HttpWebResponse response);

        private string url;
        private RestResultParser parser;

        // Only GET is used, so there is never a body to send.
        public RESTRequest(string _url, RestMethod _method, string _body)
        {
            url = _url;
        }

        public void setParser(RestResultParser _parser)
        {
            parser = _parser;
        }

        /// <summary>
        /// With isAsync the call returns at once and the parser runs when the answer comes;
        /// otherwise the parser has run when start returns.
        /// </summary>
        public void start(bool isAsync)
        {
            HttpWebRequest request;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
            }
            catch (Exception e)
            {
                parser(null, HttpStatusCode.ServiceUnavailable, e.Message, null);
                return;
            }
            if (isAsync)
                request.BeginGetResponse(ar => finish(request, ar), null);
            else
                finish(request, null);
        }

        private void finish(HttpWebRequest request, IAsyncResult ar)
        {
            HttpWebResponse response = null;
            HttpStatusCode code = HttpStatusCode.ServiceUnavailable;
            string details;
            try
            {
                response = (HttpWebResponse)(ar == null ? request.GetResponse() : request.EndGetResponse(ar));
                code = response.StatusCode;
                details = response.StatusDescription;
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response != null)
                    code = response.StatusCode;
                details = e.Message;
            }
            catch (Exception e)
            {
                details = e.Message;
            }
            try
            {
                parser(response != null ? new StreamReader(response.GetResponseStream()) : null, code, details, response);
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }
    }
}

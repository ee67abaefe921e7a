// Stands in for ServiceStack v3's JsonServiceClient and WebServiceException
// (ServiceStack.ServiceClient.Web), which no registry serves. Send posts the request DTO as JSON
// (served ServiceStack.Text) to {base}/json/syncreply/{request type name} over HttpWebRequest, so
// ServicePointManager's certificate callback applies and a timeout is a WebException.
using System;
using System.IO;
using System.Net;
using System.Text;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;
using ServiceStack.Text;

namespace ServiceStack.ServiceClient.Web
{
    public class JsonServiceClient
    {
        private readonly string mSyncReplyBaseUri;

        public JsonServiceClient(string baseUri)
        {
            mSyncReplyBaseUri = baseUri.TrimEnd('/') + "/json/syncreply/";
        }

        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>Time until the response starts; null keeps the HttpWebRequest default (100 s).</summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>Time for each read or write of the streams; null keeps the default.</summary>
        public TimeSpan? ReadWriteTimeout { get; set; }

        /// <summary>
        /// Posts the request and reads the response DTO. HTTP status 400 and above throws a
        /// WebServiceException carrying the ResponseStatus of the error body.
        /// </summary>
        public TResponse Send<TResponse>(IReturn<TResponse> request)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(mSyncReplyBaseUri + request.GetType().Name);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            webRequest.Accept = "application/json";
            if (Timeout.HasValue) webRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
            if (ReadWriteTimeout.HasValue) webRequest.ReadWriteTimeout = (int)ReadWriteTimeout.Value.TotalMilliseconds;
            if (UserName != null)
            {
                string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
                webRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + credentials;
            }

            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.SerializeToString(request, request.GetType()));
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            try
            {
                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    return JsonSerializer.DeserializeFromString<TResponse>(ReadBody(response));
                }
            }
            catch (WebException exception) when (exception.Response is HttpWebResponse)
            {
                using (var response = (HttpWebResponse)exception.Response)
                {
                    ErrorResponse error = JsonSerializer.DeserializeFromString<ErrorResponse>(ReadBody(response));
                    ResponseStatus status = error != null ? error.ResponseStatus : null;
                    throw new WebServiceException(response.StatusDescription, exception)
                    {
                        StatusCode = (int)response.StatusCode,
                        ErrorCode = status != null && status.ErrorCode != null ? status.ErrorCode : response.StatusDescription,
                        ErrorMessage = status != null ? status.Message : null
                    };
                }
            }
        }

        private static string ReadBody(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private sealed class ErrorResponse
        {
            public ResponseStatus ResponseStatus { get; set; }
        }
    }

    /// <summary>A service answered with an HTTP error status.</summary>
    public class WebServiceException : Exception
    {
        public WebServiceException(string message, Exception innerException) : base(message, innerException) { }

        public int StatusCode { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}

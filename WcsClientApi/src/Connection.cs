using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ServiceStack.ServiceClient.Web;
using ServiceStack.ServiceHost;
using ServiceStack.Text;
using WcsShare.ResponseHandling.Exceptions;
using WcsShare.Util;

namespace WcsClientApi
{
  /// <summary>
  /// Holds the single JSON client used by all service wrappers; URL and credentials are fixed at
  /// construction.
  /// </summary>
  public sealed class Connection
  {
    private readonly JsonServiceClient mClient;

    /// <summary>
    /// Runs once before first use and changes global ServiceStack.Text settings, so every DateTime
    /// serialized in the process uses the normalized ISO 8601 form both ways.
    /// </summary>
    static Connection()
    {
      JsConfig.DateHandler = JsonDateHandler.ISO8601;
      JsConfig<DateTime>.SerializeFn = time => UnitConverter.ToNormalizedIso8601String(time);
      JsConfig<DateTime>.DeSerializeFn = time => UnitConverter.ToDateTimeFromNormalizedIso8601String(time);
    }

    public Connection(string url, string user, string password, bool ignoreInvalidCertificate)
    {
      // The callback is static and process-wide. Added with +=, it applies to every HTTPS request,
      // other connections included, and each such Connection adds it again.
      if(ignoreInvalidCertificate)
      {
        // add callback to always return true for ServerCertificateValidationCallback;
        ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
      }
      mClient = new JsonServiceClient(url) { UserName = user, Password = password};
    }

    public TimeSpan? Timeout
    {
      get { return mClient.Timeout; }
      set { mClient.Timeout = value; }
    }

    
    public TimeSpan? ReadWriteTimeout
    {
      get { return mClient.ReadWriteTimeout; }
      set { mClient.ReadWriteTimeout = value; }
    }

    private static bool ValidateRemoteCertificate(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
    {
      return true;
    }

    internal TResponse Get<TResponse>(IReturn<TResponse> request)
    {
      if(mClient == null)
      {
        throw new Exception("The client is not connected");
      }
      try
      {
        return mClient.Send(request);
      }
      catch(WebServiceException exception)
      {
        // Checked before the generic mapping because a 401 raised by the HTTP layer may carry no
        // usable error code; it always becomes NotAuthorizedException.
        if(exception.StatusCode == (int) HttpStatusCode.Unauthorized)
        {
          // this special handling for not authorized access due to invalid user credentials is needed, due to
          // C# WebClient throws an exception before it can send any REST calls.
          throw ExceptionTranslator.Translate(typeof(NotAuthorizedException).FullName, exception.ErrorMessage);
        }

        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    internal TResponse Send<TResponse>(IReturn<TResponse> request)
    {
      if(mClient == null)
      {
        throw new Exception("The client is not connected");
      }
      try
      {
        return mClient.Send(request);
      }
      catch(WebServiceException exception)
      {
        if(exception.StatusCode == (int) HttpStatusCode.Unauthorized)
        {
          // this special handling for not authorized access due to invalid user credentials is needed, due to
          // C# WebClient throws an exception before it can send any REST calls.
          throw ExceptionTranslator.Translate(typeof(NotAuthorizedException).FullName, exception.ErrorMessage);
        }

        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }
  }
}

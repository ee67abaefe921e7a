/*
 * Fetches analyser measurements over a shared Connection. The caller's request goes to
 * Connection.Get, the returned array is copied into a new list, and a null response gives null.
 */
using System.Collections.Generic;
using ServiceStack.ServiceClient.Web;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;

namespace WcsClientApi
{
  public sealed class AnalyserService
  {
    private readonly Connection mConnection;

    public AnalyserService(Connection connection)
    {
      mConnection = connection;
    }

    public List<AnalyserMeasurementDto> GetAnalyserMeasurement(GetAnalyserMeasurements request)
    {
      try
      {
        var commandStatus = mConnection.Get<Request<AnalyserMeasurementDto[]>.Response>(request);
        // The array is copied into a new List for the caller. A null response object yields null,
        // not an empty list.
        return commandStatus != null ? new List<AnalyserMeasurementDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }
  }
}

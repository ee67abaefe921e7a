/*
 * Reads per-device component data over one Connection: the component list, status, battery, signal
 * strength and moving-average RSSI. Every method follows the same steps. It builds a request DTO
 * with the device serial, sends it through Connection.Get, and copies the returned array into a
 * new list. A null response gives null, and a WebServiceException is rethrown as the exception
 * ExceptionTranslator builds.
 */
using System.Collections.Generic;
using ServiceStack.ServiceClient.Web;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;

namespace WcsClientApi
{
  public sealed class ComponentService
  {
    private readonly Connection mConnection;

    public ComponentService(Connection connection)
    {
      mConnection = connection;
    }

    public List<ComponentDto> GetComponentsAll(uint deviceSerial)
    {
      try
      {
        var request = new GetComponents { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<ComponentDto[]>.Response>(request);
        // Copying into a List gives callers a list they can change without touching the
        // deserialized array.
        return commandStatus != null ? new List<ComponentDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public List<ComponentStatusDto> GetComponentStatus(uint deviceSerial)
    {
      try
      {
        var request = new GetComponentStatus { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<ComponentStatusDto[]>.Response>(request);
        return commandStatus != null ? new List<ComponentStatusDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Returns one entry per battery record the service reports for the serial, or null when the
    /// response object is null.
    /// </summary>
    public List<ComponentBatteryDto> GetComponentBattery(uint deviceSerial)
    {
      try
      {
        var request = new GetComponentBattery { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<ComponentBatteryDto[]>.Response>(request);
        return commandStatus != null ? new List<ComponentBatteryDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public List<ComponentSignalStrengthDto> GetComponentSignalStrengthAll(uint deviceSerial)
    {
      try
      {
        var request = new GetComponentSignalStrength { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<ComponentSignalStrengthDto[]>.Response>(request);
        return commandStatus != null ? new List<ComponentSignalStrengthDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// The RSSI averages come from the service; no averaging happens in this client.
    /// </summary>
    public List<MovingAverageRSSIDto> GetMovingAverageRssi(uint deviceSerial)
    {
      try
      {
        var request = new GetMovingAverageRssi { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<MovingAverageRSSIDto[]>.Response>(request);
        return commandStatus != null ? new List<MovingAverageRSSIDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        // Uses the same translation as the other methods, so callers handle one set of exception
        // types across all the service classes.
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }
  }
}

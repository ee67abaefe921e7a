/*
 * Wraps the central-device queries and setter calls over one Connection supplied at construction.
 * Each method builds a request DTO, mostly keyed by device serial, sends it through Connection.Get
 * typed as Request<T>.Response, and unwraps Result. Array results come back as new lists, single
 * results as the DTO itself, and setter results as bool. Any WebServiceException is rethrown as
 * the exception ExceptionTranslator builds from its error code and message.
 */
using System.Collections.Generic;
using ServiceStack.ServiceClient.Web;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;

namespace WcsClientApi
{
  public sealed class CentralDeviceService
  {
    /// <summary>
    /// This class keeps no state beyond this reference. Every call uses the client, credentials and
    /// timeouts configured on this Connection.
    /// </summary>
    private readonly Connection mConnection;

    public CentralDeviceService(Connection connection)
    {
      mConnection = connection;
    }


    /// <summary>
    /// Requests the parameter records for one device serial. It returns null, not an empty list,
    /// when the response object is null.
    /// </summary>
    public List<CentralDeviceParamsDto> GetCentralDeviceParamsAll(uint deviceSerial)
    {
      try
      {
        var request = new GetCentralDeviceParams { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<CentralDeviceParamsDto[]>.Response>(request);
        return commandStatus != null ? new List<CentralDeviceParamsDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        // The translated exception is thrown in place of the WebServiceException, so callers catch
        // the types ExceptionTranslator produces rather than ServiceStack's.
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public List<CentralDeviceStatusDto> GetCentralDeviceStatusAll(uint deviceSerial)
    {
      try
      {
        var request = new GetCentralDeviceStatus { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<CentralDeviceStatusDto[]>.Response>(request);
        return commandStatus != null ? new List<CentralDeviceStatusDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Returns the single connection record for the serial, or null when no response object comes
    /// back.
    /// </summary>
    public ConnectionDto GetCentralDeviceConnection(uint deviceSerial)
    {
      try
      {
        var request = new GetConnection { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<ConnectionDto>.Response>(request);
        return commandStatus != null ? commandStatus.Result : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }


    /// <summary>
    /// Setters report success as a bool. A null response counts as false, so false covers both a
    /// negative server answer and a missing response.
    /// </summary>
    public bool SetCentralDeviceDescription(uint deviceSerial, string description)
    {
      try
      {
        var request = new SetCentralDeviceDescription
                        {
                          DeviceSerial = deviceSerial,
                          Description = description
                        };
        var commandStatus = mConnection.Get<Request<bool>.Response>(request);
        return commandStatus != null && commandStatus.Result;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public bool SetCentralDeviceMacAddress(uint deviceSerial, string macAddress)
    {
      try
      {
        var request = new SetCentralDeviceMacAddress
                        {
                          DeviceSerial = deviceSerial,
                          MacAddress = macAddress
                        };
        var commandStatus = mConnection.Get<Request<bool>.Response>(request);
        return commandStatus != null && commandStatus.Result;
      }
      catch (WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// No serial is taken here, because the empty GetConnections request asks for every connected
    /// central device at once.
    /// </summary>
    public List<ConnectionDto> GetAllConnectedCentralDevices()
    {
      try
      {
        var commandStatus = mConnection.Get<Request<ConnectionDto[]>.Response>(new GetConnections());
        return commandStatus != null ? new List<ConnectionDto>(commandStatus.Result) : null;
      }
      catch (WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Follows the same pattern as the other list getters: the serial goes in, the array is copied
    /// into a new list, and a null response gives null.
    /// </summary>
    public List<SystemStatisticsDto> GetCentralDeviceStatisticsAll(uint deviceSerial)
    {
      try
      {
        var request = new GetCentralDeviceStatistics { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<SystemStatisticsDto[]>.Response>(request);
        return commandStatus != null ? new List<SystemStatisticsDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// The version records for the serial are returned as a new list, or null when the response
    /// object is null.
    /// </summary>
    public List<CentralDeviceVersionDto> GetCentralDeviceVersionAll(uint deviceSerial)
    {
      try
      {
        var request = new GetCentralDeviceVersion { DeviceSerial = deviceSerial };
        var commandStatus = mConnection.Get<Request<CentralDeviceVersionDto[]>.Response>(request);
        return commandStatus != null ? new List<CentralDeviceVersionDto>(commandStatus.Result) : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }
  }
}

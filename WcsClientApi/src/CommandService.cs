/*
 * Sends commands to central devices and reads command results over one Connection. Some methods
 * build the request from a device serial and extra arguments, while others forward a request DTO
 * the caller has built. All of them send through Connection.Get and unwrap Result. Success flags
 * come back as bool, with a null response read as false, and result objects and arrays are
 * returned as they are, or as null. A WebServiceException is rethrown as the exception
 * ExceptionTranslator builds.
 */
using ServiceStack.ServiceClient.Web;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.DTO.Model;
using WcsShare.ResponseHandling.Exceptions;

namespace WcsClientApi
{
  public sealed class CommandService
  {
    private readonly Connection mConnection;

    public CommandService(Connection connection)
    {
      mConnection = connection;
    }

    /// <summary>
    /// The uint flag is sent as its decimal text in the request's Flag string, so flag 3 becomes
    /// "3".
    /// </summary>
    public SendResetDto SendReset(uint deviceSerial,uint flag)
    {
      try
      {
        var request = new SendReset { Flag = "" + flag, DeviceSerial = deviceSerial };
        var commandId = mConnection.Get<Request<SendResetDto>.Response>(request);
        return commandId != null ? commandId.Result : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public bool SendFrame(uint deviceSerial, byte[] data)
    {
      try
      {
        var request = new SendFrame { Data = data, DeviceSerial = deviceSerial };
        var commandSuccess = mConnection.Get<Request<bool>.Response>(request);
        // This gives the same outcome as the && form used by the other bool commands: a null
        // response gives false.
        return commandSuccess != null ? commandSuccess.Result : false;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public bool SendResetCentralDevice(uint deviceSerial)
    {
      try
      {
        var request = new SendResetCentralDevice {DeviceSerial = deviceSerial};
        var commandSuccess = mConnection.Get<Request<bool>.Response>(request);
        return commandSuccess != null && commandSuccess.Result;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public bool SendPauseCentralDevice(uint deviceSerial)
    {
      try
      {
        var request = new SendPauseCentralDevice {DeviceSerial = deviceSerial};
        var commandSuccess = mConnection.Get<Request<bool>.Response>(request);
        return commandSuccess != null && commandSuccess.Result;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Unlike pause, unpause returns a command result object rather than a bool, or null when no
    /// response comes back.
    /// </summary>
    public IDynamicCommandResultDto SendUnpauseCentralDevice(uint deviceSerial)
    {
      try
      {
        var request = new SendUnpauseCentralDevice { DeviceSerial = deviceSerial };
        var commandSuccess = mConnection.Get<Request<IDynamicCommandResultDto>.Response>(request);
        return commandSuccess != null ? commandSuccess.Result : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// The caller builds the full request, and this method only sends it and unwraps the result.
    /// </summary>
    public IDynamicCommandResultDto SendMeasureSignalStrength(SendMeasureSignalStrength request)
    {
      try
      {
        var commandId = mConnection.Get<Request<IDynamicCommandResultDto>.Response>(request);
        return commandId != null ? commandId.Result : null;
      }
      catch (WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    public bool SendRequestComponentValues(uint deviceSerial, byte logId)
    {
      try
      {
        var request = new SendRequestComponentValues { DeviceSerial = deviceSerial, LogId = logId };
        var commandSuccess = mConnection.Get<Request<bool>.Response>(request);
        return commandSuccess != null && commandSuccess.Result;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Forwards a caller-built parameter write. It returns true only when a response arrives and
    /// its Result is true.
    /// </summary>
    public bool SendWriteParameters(SendWriteParameter request)
    {
      try
      {
        var commandSuccess = mConnection.Get<Request<bool>.Response>(request);
        return commandSuccess != null && commandSuccess.Result;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Returns the descriptor DTO the service sends back, or null when the response object is null.
    /// </summary>
    public SendRequestDeviceConnectionDescriptorDto SendRequestDeviceConnectionString(SendRequestDeviceConnectionDescriptor request)
    {
      try
      {
        var commandResult = mConnection.Get<Request<SendRequestDeviceConnectionDescriptorDto>.Response>(request);
        return commandResult != null ? commandResult.Result : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// Uses the same request type and response as CentralDeviceService.GetCentralDeviceConnection,
    /// but here the caller supplies the GetConnection object directly.
    /// </summary>
    public ConnectionDto GetConnection(GetConnection request)
    {
      try
      {
        var commandResult = mConnection.Get<Request<ConnectionDto>.Response>(request);
        return commandResult != null ? commandResult.Result : null;
      }
      catch(WebServiceException exception)
      {
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }

    /// <summary>
    /// The result array is returned directly rather than copied into a list as the list getters do,
    /// so the caller gets the deserialized array itself. A null response gives null.
    /// </summary>
    public IDynamicCommandResultDto[] GetCommandStatus(GetCommandStatus request)
    {
      try
      {
        var commandStatus = mConnection.Get<Request<IDynamicCommandResultDto[]>.Response>(request);
        return commandStatus != null ? commandStatus.Result : null;
      }
      catch(WebServiceException exception)
      {
        // The exception is rethrown through ExceptionTranslator, so failures surface as its
        // translated exception types rather than as WebServiceException.
        throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
      }
    }
  }
}

/*
 * Fetches the line status array for one device serial over the shared connection and rethrows web
 * service errors through ExceptionTranslator by their error code.
 */
#region Using Directives
using ServiceStack.ServiceClient.Web;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
#endregion

namespace WcsClientApi
{
	public sealed class LineService
	{
		private readonly Connection mConnection;

		public LineService(Connection connection)
		{
			mConnection = connection;
		}

		public LineStatusDto[] GetLineStatus(uint deviceSerial)
		{
			try
			{
				Request<LineStatusDto[]>.Response result = mConnection.Get<Request<LineStatusDto[]>.Response>(new GetLineStatus{DeviceSerial = deviceSerial});

				// A null response yields null rather than an empty array, so callers must check
				// before use.
				return result == null ? null : result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}
	}
}

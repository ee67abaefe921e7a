/*
 * Fetches operational status entries over the shared connection, copying the returned array into a
 * new list and converting web service errors through ExceptionTranslator by their error code.
 */
#region Using Directives
using System.Collections.Generic;
using ServiceStack.ServiceClient.Web;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
#endregion

namespace WcsClientApi
{
	public sealed class OperationalService
	{
		private readonly Connection mConnection;

		public OperationalService(Connection connection)
		{
			mConnection = connection;
		}

		public List<OperationalStatusDto> GetOperationalStatus(GetOperationalStatus request)
		{
			try
			{
				Request<OperationalStatusDto[]>.Response result = mConnection.Get<Request<OperationalStatusDto[]>.Response>(request);

				// A null response gives null, not an empty list, so callers must check before
				// iterating.
				return result == null ? null : new List<OperationalStatusDto>(result.Result);
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}
	}
}

/*
 * Reads the user record and its authorization and sets the user's family name, given name, email
 * and password, each through one request DTO on the shared connection. Every web service error is
 * rethrown through ExceptionTranslator by its error code. Read calls return the unwrapped DTO, and
 * setters report success as a boolean.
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
	public sealed class UserService
	{
		private readonly Connection mConnection;

		public UserService(Connection connection)
		{
			mConnection = connection;
		}

		public UserDto GetUser()
		{
			try
			{
				Request<UserDto>.Response result = mConnection.Get<Request<UserDto>.Response>(new GetUser());

				// A null response maps to null, so callers see no user rather than an exception.
				return result == null ? null : result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}

		public bool SetUserFamilyName(string familyName)
		{
			try
			{
				Request<bool>.Response result = mConnection.Get<Request<bool>.Response>(new SetUserFamilyName{NewFamilyName = familyName});

				// A missing response and a false result both give false, so a caller cannot tell
				// the two apart.
				return result != null && result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}

		public bool SetUserGivenName(string givenName)
		{
			try
			{
				Request<bool>.Response result = mConnection.Get<Request<bool>.Response>(new SetUserGivenName { NewGivenName = givenName });

				return result != null && result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}

		public bool SetUserEmail(string email)
		{
			try
			{
				Request<bool>.Response result = mConnection.Get<Request<bool>.Response>(new SetUserEmail { NewEmail = email });

				return result != null && result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}

		public bool SetUserPassword(string newPassword)
		{
			try
			{
				// Follows the same pattern as the other setters, so failure shows only as false or
				// a translated exception.
				Request<bool>.Response result = mConnection.Get<Request<bool>.Response>(new SetUserPassword { NewPassword = newPassword});

				return result != null && result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}

		public AuthorizationDto GetUserAuthorization()
		{
			try
			{
				Request<AuthorizationDto>.Response result = mConnection.Get<Request<AuthorizationDto>.Response>(new GetUserAuthorization());

				// Returns null when the service sends no response, as GetUser does.
				return result == null ? null : result.Result;
			}
			catch (WebServiceException exception)
			{
				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
		}
	}
}

/*
 * Declares REST operations on the user: reading the user and their authorization, and setting
 * given name, family name, email and password. Each takes a request plus a string authId, and the
 * four setters return a bool payload.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.Services
{
    public interface IRestUserService
    {
        Request<UserDto>.Response GetUser(GetUser request, string authId);
        Request<AuthorizationDto>.Response GetUserAuthorization(GetUserAuthorization request, string authId);

		Request<bool>.Response SetUserGivenName(SetUserGivenName request, string authId);
		Request<bool>.Response SetUserFamilyName(SetUserFamilyName request, string authId);
		Request<bool>.Response SetUserEmail(SetUserEmail request, string authId);
		Request<bool>.Response SetUserPassword(SetUserPassword request, string authId);
    }
}

/*
 * Declares system-level REST operations: reading one or all connections, registering a push id,
 * setting device status, reading raw or Decoded notifications, and a GetTest call. Each takes a
 * request object plus a string authId and returns a Request<T>.Response.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.Services
{
    public interface IRestSystemService
    {
		Request<ConnectionDto>.Response GetConnection(GetConnection request, string authId);
		Request<ConnectionDto[]>.Response GetConnections(GetConnections request, string authId);

		Request<bool>.Response SetRegisterPushId(SetRegisterPushId request, string authId); 

		Request<bool>.Response SetDeviceStatus(SetDeviceStatus request, string authId);
		
        Request<NotificationDto[]>.Response GetNotifications(GetNotifications request, string authId);
        Request<DecodedNotificationDto[]>.Response GetDecodedNotifications(GetDecodedNotifications request, string authId);
        
		Request<string>.Response GetTest(GetTest request, string authId);
    }
}

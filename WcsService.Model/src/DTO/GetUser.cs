/*
 * ServiceStack request type for the connected user's data, reachable at /user by both GET and
 * POST.
 */
using System;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Declares no members of its own; any request fields are inherited from
    /// Request&lt;UserDto&gt;.
    /// </summary>
    [Serializable]
    [Route("/user", "POST")]
    [Route("/user", "GET")]
    [Api("This service returns the user-data of the connected user")]
    public sealed class GetUser : Request<UserDto>
    {
    }
}

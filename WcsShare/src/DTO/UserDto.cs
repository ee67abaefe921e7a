using System;

namespace WcsShare.DTO
{
    /// <summary>
    /// The data of the connected user, as GetUser returns it.
    /// </summary>
    [Serializable]
    public sealed class UserDto
    {
    }
}

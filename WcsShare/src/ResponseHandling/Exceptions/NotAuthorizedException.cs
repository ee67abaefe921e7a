using System;

namespace WcsShare.ResponseHandling.Exceptions
{
    /// <summary>
    /// The service refused the user's credentials.
    /// </summary>
    [Serializable]
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException(string message) : base(message)
        {
        }
    }
}

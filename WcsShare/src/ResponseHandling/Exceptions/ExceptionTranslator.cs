using System;

namespace WcsShare.ResponseHandling.Exceptions
{
    /// <summary>
    /// Turns the error code of a failed service call back into an exception the callers catch.
    /// </summary>
    public static class ExceptionTranslator
    {
        /// <summary>
        /// The full name of NotAuthorizedException gives a NotAuthorizedException; the server's
        /// "NotImplementedException" gives System.NotImplementedException; any other code a general
        /// exception with the message (or, without one, the code).
        /// </summary>
        public static Exception Translate(string errorCode, string errorMessage)
        {
            if (errorCode == typeof(NotAuthorizedException).FullName)
            {
                return new NotAuthorizedException(errorMessage);
            }
            if (errorCode == typeof(NotImplementedException).Name)
            {
                return new NotImplementedException(errorMessage);
            }
            return new Exception(errorMessage ?? errorCode);
        }
    }
}

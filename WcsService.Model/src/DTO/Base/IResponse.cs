using ServiceStack.ServiceInterface.ServiceModel;

namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// Every answer shares one shape: the typed Result plus a ResponseStatus for errors.
    /// </summary>
    public interface IResponse<T>
    {
        /// <summary>
        /// ServiceStack-ResponseStatus, should be omitted, when no error occurred!
        /// </summary>
        ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// The answer of the request.
        /// If an error occurred this is null!
        /// </summary>
        T Result { get; set; }
    }
}

/*
 * Generic reply envelope that pairs a ResponseStatus with a typed Result; each request's nested
 * Response class derives from it.
 */
using System;
using ServiceStack.ServiceInterface.ServiceModel;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class Response<T> : IResponse<T>
    {
        public ResponseStatus ResponseStatus { get; set; }
        public T Result { get; set; }
    }
}

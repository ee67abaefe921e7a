/*
 * Roots the request hierarchy: each Request<T> names its nested Response, which carries a T
 * result, as its reply type. It also holds a ResponseStatus that binary serialization skips.
 */
using System;
using ServiceStack.ServiceInterface.ServiceModel;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class Request<T> : IReturn<Request<T>.Response>
    {
        [NonSerialized]
        private ResponseStatus mResponseStatus;

        public ResponseStatus ResponseStatus
        {
            get { return mResponseStatus; }
            set { mResponseStatus = value; }
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Gives each Request&lt;T&gt; its own concrete reply type for IReturn while reusing the
        /// fields of Response&lt;T&gt;.
        /// </summary>
        public sealed class Response : Response<T> { }
    }
}

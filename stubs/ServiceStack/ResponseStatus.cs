// Stands in for ServiceStack v3's ResponseStatus (ServiceStack.ServiceInterface.ServiceModel),
// which no registry serves: the error details a service puts into a failed response.
namespace ServiceStack.ServiceInterface.ServiceModel
{
    public class ResponseStatus
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}

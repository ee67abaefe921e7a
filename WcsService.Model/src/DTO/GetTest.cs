/*
 * Load-test request carrying one arbitrary string, taken from the GET path or the POST body. It
 * reuses the DecodedNotificationDto[] result type.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Dummy service for load testing.
    /// </summary>
    [Serializable]
    [Route(@"/test/", "POST")]
    [Route(@"/test/{RandomString}", "GET")]
    [Api(Description = "This service is only used for load testing")]
    public sealed class GetTest : Request<DecodedNotificationDto[]>
    {
        [ApiMember(Name = "RandomString", Description = "Just a random string",
            ParameterType = "path", DataType = "string", IsRequired = true)]
        public string RandomString
        {
            get;
            set;
        }

        public override string ToString()
        {
            // A null RandomString formats as an empty value, giving "GetTest()".
            return String.Format("GetTest({0})", RandomString);
        }
    }
}

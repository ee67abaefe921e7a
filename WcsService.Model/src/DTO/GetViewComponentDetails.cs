/*
 * View request for one component's details, identified by device serial, culture and logical id,
 * all taken from the GET path or the POST body. The result type is the interface
 * IDynamicViewComponentDetailsDto rather than a concrete DTO.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.DTO.Model;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// This service returns a view data transfer object that holds details for a particular component.
    /// </summary>
    [Serializable]
    [Api(Description = "")]
    [Route(@"/view/componentdetails/{DeviceSerial}/{CultureInfo}/{LogicalId}", "GET")]
    [Route(@"/view/componentdetails", "POST")]
    public sealed class GetViewComponentDetails : PerDeviceRequest<IDynamicViewComponentDetailsDto>, ICulturedRequest
    {
        [ApiMember(Name = "CultureInfo", ParameterType = "path", DataType = "string", IsRequired = true,
            Description = "Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx")]
        public string CultureInfo
        {
            get;
            set;
        }

        [ApiMember(Name = "LogicalIds", ParameterType = "query", DataType = "int", IsRequired = true)]
        public uint LogicalId
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Appends culture and id after the serial, for example "GetViewComponentDetails
            // DeviceSerial=42 CultureInfo=de LogicalId=3)".
            return base.ToString() + string.Format(" CultureInfo={0} LogicalId={1})", CultureInfo, LogicalId);
        }
    }
}

/*
 * View request for an overview of all components of one device in a given culture. The GET route
 * takes serial and culture from the path, and the POST route takes them from the body.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// This service returns a view data transfer object that holds an overview of all components.
    /// </summary>
    [Serializable]
    [Route(@"/view/componentsoverview", "POST")]
    [Api(Description = "")]
    [Route(@"/view/componentsoverview/{DeviceSerial}/{CultureInfo}", "GET")]
    public sealed class GetViewComponentsOverview : PerDeviceRequest<ViewComponentsOverviewDto>, ICulturedRequest
    {
        [ApiMember(Name = "CultureInfo", ParameterType = "path", DataType = "string", IsRequired = true,
            Description = "Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx")]
        public string CultureInfo
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Log text example: "GetViewComponentsOverview DeviceSerial=42 CultureInfo=de)".
            return base.ToString() + string.Format(" CultureInfo={0})", CultureInfo);
        }
    }
}

/*
 * Extends the LogicalIds-filtered request with a CultureInfo name taken from the route path and
 * appends it to the inherited log text. The suffix is added even when CultureInfo is null, which
 * prints as " CultureInfo=".
 */
using System;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class CulturedComponentRequest<T> : ComponentRequest<T>, ICulturedRequest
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
            return base.ToString() + string.Format(" CultureInfo={0}", CultureInfo);
        }
    }
}

/*
 * Adds a CultureInfo path value to a timed per-device request, without the LogicalIds filter.
 * ToString always appends " CultureInfo=..." after the inherited Count, Before and After text, and
 * a null culture prints as an empty value.
 */
using System;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class CulturedTimedRequest<T> : TimedRequest<T>, ICulturedRequest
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

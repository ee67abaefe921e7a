/*
 * Adds an optional LogicalIds filter to the timed per-device request chain. ToString appends the
 * filter only when it has entries, so a null or empty filter leaves the inherited log text
 * unchanged.
 */
using System;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class ComponentRequest<T> : TimedRequest<T>, IComponentRequest
    {
        protected ComponentRequest()
        {
            // Starts as an empty array rather than null; ToString treats both cases the same and
            // prints no filter.
            LogicalIds = new uint[0];
        }

        [ApiMember(Name = "LogicalIds", ParameterType = "query", DataType = "int[]", IsRequired = false,
            Description = "Filter the result by the logical ID of the components. If ommitted, all will be present.")]
        public uint[] LogicalIds
        {
            get;
            set;
        }

        public override string ToString()
        {
            if (LogicalIds != null && LogicalIds.Length > 0)
                return string.Format("{0} LogicalIds=[{1}]", base.ToString(), string.Join(",",LogicalIds));

            return base.ToString();
        }
    }
}

/*
 * Adds count and time-window filters to per-device requests. The constructor sets sentinel
 * defaults, -1 and DateTime.MinValue, that mean "not given", and ToString omits any field still at
 * its sentinel. Subclasses append their own text after this, which follows the type name and
 * serial from PerDeviceRequest.
 */
using System;
using ServiceStack.ServiceHost;
using System.Text;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class TimedRequest<T> : PerDeviceRequest<T>, ITimedRequest
    {
        protected TimedRequest()
        {
            // -1 is the documented "return all values" setting. Any other number, including 0,
            // differs from the sentinel and is printed.
            Count = -1;
            // DateTime.MinValue marks an unset bound, so a caller who passes exactly MinValue
            // cannot be told apart from one who passed nothing.
            Before = DateTime.MinValue;
            After = DateTime.MinValue;
        }

        [ApiMember(Name = "Count", ParameterType = "query", DataType = "int", IsRequired = false,
            Description = "Count states that you receive the n most recent values for each of the components" +
                " of the system or the components matching the logical id parameter." +
                "If you do not specify it or specifiy -1, all values that match the rest of your query are returned.")]
        public int Count
        {
            get;
            set;
        }

        [ApiMember(Name = "Before", ParameterType = "query", DataType = "DateTime", IsRequired = false,
            Description = "Before specifies, that only values occuring before this date should be contained in the result.")]
        public DateTime Before
        {
            get;
            set;
        }

        [ApiMember(Name = "After", ParameterType = "query", DataType = "DateTime", IsRequired = false,
            Description= "After specifies, that only values occuring after this date should be contained in the result.")]
        public DateTime After
        {
            get;
            set;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder().Append(base.ToString());

            if(Count != -1)
                builder.AppendFormat(" Count={0}", Count);

            // Example: Count=4 with no dates gives "GetOperationalStatus DeviceSerial=42 Count=4".
            // Set dates are formatted with the current culture's default DateTime format.
            if(Before.Equals(DateTime.MinValue) == false)
                builder.AppendFormat(" Before={0}", Before);

            if(After.Equals(DateTime.MinValue) == false)
                builder.AppendFormat(" After={0}", After);

            return builder.ToString();
        }
    }
}

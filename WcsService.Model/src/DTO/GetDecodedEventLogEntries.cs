/*
 * Request for the decoded event log entries of one device in a given culture. It combines the
 * inherited count and date window with type, severity and affected-id lists. The lists start
 * empty, and ToString adds each one only when it has entries, so the log text shows just the
 * filters a caller set.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using System.Text;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// The service complying to this DTO returns the event log entries of a device based
    /// on the criteria you specify.
    /// </summary>
    [Serializable]
    [Route(@"/eventlogentry/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    [Api(Description = @"This service returns decoded event log entries based on the criteria you specify. The event log entries are force-filtered for WcsApp. Use for example https://service-host.example/eventlogentry/experimental/1607/de?Count=4 to query it.")]
    [Route(@"/eventlogentry/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    public sealed class GetDecodedEventLogEntries : CulturedTimedRequest<DecodedEventLogEntryDto[]>, IEventLogEntriesRequest
    {
        /// <summary>
        /// Constructs a request using all default parameters.
        /// </summary>
        public GetDecodedEventLogEntries()
        {
            // Empty arrays rather than null mean "include all", and ToString skips them without
            // special cases.
            Types = new string[0];
            Severities = new string[0];
            AffectedIds = new uint[0];
        }

        [ApiMember(Name = "Types", ParameterType = "query", DataType = "string[]", IsRequired = false,
            Description = "Types specifies, which types should be included in the response. If the parameter is not given, all types will be included in the response.")]
        public string[] Types
        {
            get;
            set;
        }

        [ApiMember(Name = "Severities", ParameterType = "query", DataType = "string[]", IsRequired = false,
            Description = "Severities specifies, which severities should be included in the response. If the parameter is not given, all severities will be included in the response.")]
        public string[] Severities
        {
            get;
            set;
        }

        [ApiMember(Name = "AffectedIds", ParameterType = "query", DataType = "uint[]", IsRequired = false,
            Description = "AffectedIds specifies, that entries containing only those ids should be included in the response. If the parameter is not given, this filter wont be applied")]
        public uint[] AffectedIds
        {
            get;
            set;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();

            // The inherited text comes first, for example "GetDecodedEventLogEntries
            // DeviceSerial=42 Count=4 CultureInfo=de", with the list filters appended after it.
            stringBuilder.AppendFormat(base.ToString());

            // Example: Types {"A"} and AffectedIds {3,7} add " Types=[A] AffectedIds=[3,7]";
            // Severities is left out while empty.
            if (Types != null && Types.Length > 0)
                stringBuilder.AppendFormat(" Types=[{0}]", string.Join(",", Types));

            if (Severities != null && Severities.Length > 0)
                stringBuilder.AppendFormat(" Severities=[{0}]", string.Join(",", Severities));

            if (AffectedIds != null && AffectedIds.Length > 0)
                stringBuilder.AppendFormat(" AffectedIds=[{0}]", string.Join(",", AffectedIds));

            return stringBuilder.ToString();
        }
    }
}

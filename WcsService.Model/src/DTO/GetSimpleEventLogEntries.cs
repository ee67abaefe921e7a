/*
 * Request for the event log entries of one device in simplified form. It uses the inherited count
 * and date window plus type, severity and affected-id lists that start empty. It shares
 * IEventLogEntriesRequest with the decoded variant but has no culture field.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using System.Text;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns the recorded event log entries of a device in the simplified format.
    /// </summary>
    [Serializable]
    [Route(@"/eventlogentry/simple/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns all recorded event log entries for a device that match the criteria specified in the request in the simplified format.")]
    [Route(@"/eventlogentry/simple/{DeviceSerial}", "POST")]
    public sealed class GetSimpleEventLogEntries : TimedRequest<SimpleEventLogEntryDto[]>, IEventLogEntriesRequest
    {
        public GetSimpleEventLogEntries()
        {
            // Empty arrays stand for "include all", so a list is null only if a caller assigns
            // null.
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
            var builder = new StringBuilder();
            builder.Append(base.ToString());

            // Only Types appears in the log text; Severities and AffectedIds are not printed, so
            // two requests that differ only in those filters log identically.
            if (Types != null && Types.Length > 0)
                builder.AppendFormat(" Types=[{0}]", string.Join(",", Types));

            return builder.ToString();
        }
    }
}

/*
 * Request for stored signal strength measurements of one device. It is narrowed by count and time
 * through TimedRequest, and further by source, target and channel lists. The three lists start
 * empty, and ToString appends each one only when it has entries, after the inherited type, serial,
 * count and date text.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using System.Text;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(Description = @"This service returns the saved results of active signal strength measurements between masters and components for a specified central device.")]
    [Route(@"/analysermeasurement/{DeviceSerial}", "GET")]
    [Route(@"/analysermeasurement/{DeviceSerial}", "POST")]
    public sealed class GetAnalyserMeasurements : TimedRequest<AnalyserMeasurementDto[]>
    {
        public GetAnalyserMeasurements()
        {
            // Empty arrays stand for "no filter"; ToString skips an empty list the same way it
            // skips null.
            Sources = new uint[0];
            Targets = new uint[0];
            // Channels is byte[], so the type itself limits each value to 0–255, while Sources and
            // Targets are uint and carry no such limit here.
            Channels = new byte[0];
        }

        [ApiMember(Name = "Sources", ParameterType = "query", DataType = "uint[]", IsRequired = false, Description = "Filter the results by source components. Source components are always masters. If not set, all source components will be present in the entries that match the rest of your query.Valid values are 0 to 255")]
        public uint[] Sources
        {
            get;
            set;
        }

        [ApiMember(Name = "Targets", ParameterType = "query", DataType = "uint[]", IsRequired = false, Description = "Filter the results by target components. If not set, all target components will be present in the entries that match the rest of your query.")]
        public uint[] Targets
        {
            get;
            set;
        }

        [ApiMember(Name = "Channels", ParameterType = "query", DataType = "byte[]", IsRequired = false, Description = "Filter the results by the channels used to obtain the measurements. If not set, all channels will be present in the entries that match the rest of your query.Valid values are 0 to 255.")]
        public byte[] Channels
        {
            get;
            set;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append(base.ToString());

            // Example: Sources {1,2} and Channels {5} append " Sources=[1,2] Channels=[5]";
            // Targets stays absent while empty.
            if (Sources != null && Sources.Length > 0)
                result.AppendFormat(" Sources=[{0}]", string.Join(",", Sources));

            if (Targets != null && Targets.Length > 0)
                result.AppendFormat(" Targets=[{0}]", string.Join(",", Targets));

            if (Channels != null && Channels.Length > 0)
                result.AppendFormat(" Channels=[{0}]", string.Join(",", Channels));

            return result.ToString();
        }
    }
}

/*
 * Request for the moving-average RSSI values of one device. It is filtered by the inherited count
 * and date window and by optional source and target component lists. Both lists start empty, and
 * ToString adds each only when it has entries, after the TimedRequest text.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using System.Text;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Get MovingAverageRSSI of a specified device
    /// </summary>
    [Serializable]
    [Route(@"/movingaveragerssi/{DeviceSerial}", "POST")]
    [Route(@"/movingaveragerssi/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns all MovingAverageRssi for a device defined by it's serial")]
    public sealed class GetMovingAverageRssi : TimedRequest<MovingAverageRSSIDto[]>
    {
        public GetMovingAverageRssi()
        {
            // Empty rather than null, meaning no source or target restriction; ToString treats
            // null the same way.
            Sources = new uint[0];
            Targets = new uint[0];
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

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(base.ToString());

            // Example: Sources {1} and Targets {4,9} with Count=10 give "GetMovingAverageRssi
            // DeviceSerial=42 Count=10 Sources=[1] Targets=[4,9]".
            if(Sources != null && Sources.Length > 0)
                builder.AppendFormat(" Sources=[{0}]", string.Join(",",Sources));

            if(Targets != null && Targets.Length > 0)
                builder.AppendFormat(" Targets=[{0}]", string.Join(",",Targets));

            return builder.ToString();
        }
    }
}

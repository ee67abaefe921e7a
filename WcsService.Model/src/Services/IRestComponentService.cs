/*
 * Declares the component operations of the REST service layer, covering component lists, status,
 * battery, version, signal strength, SRD data, values, moving average RSSI, analyser measurements
 * and event log entries, plus one event log write. Each method takes a request object and a string
 * authId and returns a Request<T>.Response whose payload is a DTO array for every read. Several
 * reads have a Decoded counterpart returning Decoded DTOs for the same data.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.Services
{
    public interface IRestComponentService
    {
        Request<ComponentDto[]>.Response GetComponents(GetComponents request, string authId);
        Request<DecodedComponentDto[]>.Response GetDecodedComponents(GetDecodedComponents request, string authId);

        Request<ComponentStatusDto[]>.Response GetComponentStatus(GetComponentStatus request, string authId);
        Request<DecodedComponentStatusDto[]>.Response GetDecodedComponentStatus(GetDecodedComponentStatus request, string authId);

        /// <summary>
        /// Returns component and status together as DecodedComponentWithStatusDto entries, taking
        /// the request type GetDecodedComponentsWithStatus.
        /// </summary>
        Request<DecodedComponentWithStatusDto[]>.Response GetDecodedComponentWithStatus(GetDecodedComponentsWithStatus request, string authId);

		Request<ComponentBatteryDto[]>.Response GetComponentBattery(GetComponentBattery request, string authId);

        Request<ComponentVersionDto[]>.Response GetComponentVersion(GetComponentVersion request, string authId);
        
        Request<ComponentSignalStrengthDto[]>.Response GetComponentSignalStrength(GetComponentSignalStrength request, string authId);
        
		Request<ComponentSrdDataDto[]>.Response GetComponentSrdData(GetComponentSrdData request, string authId);
        
		Request<ComponentValuesDto[]>.Response GetComponentValues(GetComponentValues request, string authId);
        
		Request<MovingAverageRSSIDto[]>.Response GetMovingAverageRssi(GetMovingAverageRssi request, string authId);
		
		Request<AnalyserMeasurementDto[]>.Response GetAnalyserMeasurements(GetAnalyserMeasurements request, string authId);
        
		Request<EventLogEntryDto[]>.Response GetEventLogEntries(GetEventLogEntries request, string authId); 
        
		Request<DecodedEventLogEntryDto[]>.Response GetDecodedEventLogEntries(GetDecodedEventLogEntries request, string authId);

		/// <summary>
		/// The only write in this interface; it reports its outcome through a bool payload.
		/// </summary>
		Request<bool>.Response SendWriteEventLogEntries(SendWriteEventLogEntries request, string authId);
    }
}

/*
 * Declares the central-device operations of the REST service layer: reads of parameters, status,
 * line status, operational status, statistics and version, plus two setters. Every method takes
 * its own request type and a string authId and returns a Request<T>.Response whose T is the
 * payload type. Most reads come in pairs, one returning raw DTO arrays and one returning the
 * matching Decoded DTO arrays for the same kind of data.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.Services
{
    public interface IRestCentralDeviceService
    {
        Request<CentralDeviceParamsDto[]>.Response GetCentralDeviceParams(GetCentralDeviceParams request, string authId);
        Request<DecodedCentralDeviceParamsDto[]>.Response GetDecodedCentralDeviceParams(GetDecodedCentralDeviceParams request, string authId);

		Request<CentralDeviceStatusDto[]>.Response GetCentralDeviceStatus(GetCentralDeviceStatus request, string authId);
		Request<DecodedCentralDeviceStatusDto[]>.Response GetDecodedCentralDeviceStatus(GetDecodedCentralDeviceStatus request, string authId);

        Request<LineStatusDto[]>.Response GetLineStatus(GetLineStatus request, string authId);
        Request<DecodedLineStatusDto[]>.Response GetDecodedLineStatus(GetDecodedLineStatus request, string authId);

        Request<OperationalStatusDto[]>.Response GetOperationalStatus(GetOperationalStatus request, string authId);
        Request<DecodedOperationalStatusDto[]>.Response GetDecodedOperationalStatus(GetDecodedOperationalStatus request, string authId);

		Request<SystemStatisticsDto[]>.Response GetCentralDeviceStatistics(GetCentralDeviceStatistics request, string authId);

		Request<CentralDeviceVersionDto[]>.Response GetCentralDeviceVersion(GetCentralDeviceVersion request, string authId);

		/// <summary>
		/// Both setters report back only through a bool payload rather than returning the changed
		/// device data.
		/// </summary>
		Request<bool>.Response SetCentralDeviceDescription(SetCentralDeviceDescription request, string authId);
		Request<bool>.Response SetCentralDeviceMacAddress(SetCentralDeviceMacAddress request, string authId);
	}
}

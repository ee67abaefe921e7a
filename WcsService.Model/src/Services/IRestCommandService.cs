/*
 * Declares the command operations of the REST service layer: resets, pause and unpause, parameter
 * writes, signal measurements, component value requests, battery and fault resets, descriptor
 * requests and raw frames. Each method takes its own request type plus a string authId and returns
 * a Request<T>.Response. The payload differs by command and is a bool, a specific DTO, or the
 * IDynamicCommandResultDto interface.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.DTO.Model;

namespace WcsService.Model.Services
{
    public interface IRestCommandService
    {
        Request<SendResetDto>.Response SendReset(SendReset request, string authId);
        Request<bool>.Response SendResetCentralDevice(SendResetCentralDevice request, string authId);

        Request<bool>.Response SendActivateComponentSignaling(SendActivateComponentSignaling request, string authId);

        Request<bool>.Response SendPauseCentralDevice(SendPauseCentralDevice request, string authId);
        Request<IDynamicCommandResultDto>.Response SendUnpauseCentralDevice(SendUnpauseCentralDevice request, string authId);

		Request<bool>.Response SendWriteParameter(SendWriteParameter request, string authId);

		Request<IDynamicCommandResultDto>.Response SendMeasureSignalStrength(SendMeasureSignalStrength request, string authId);

        Request<bool>.Response SendRequestComponentValues(SendRequestComponentValues request, string authId);
		Request<IDynamicCommandResultDto>.Response SendReadComponentValues(SendReadComponentValues request, string authId);

        Request<bool>.Response SendResetComponentBattery(SendResetComponentBattery request, string authId);

        Request<bool>.Response SendResetComponentFault(SendResetComponentFault request, string authId);

		/// <summary>
		/// Returns an array of the same IDynamicCommandResultDto type that
		/// SendUnpauseCentralDevice, SendMeasureSignalStrength and SendReadComponentValues return,
		/// so status results and those command results share one type.
		/// </summary>
		Request<IDynamicCommandResultDto[]>.Response GetCommandStatus(GetCommandStatus request, string authId); 

		Request<SendRequestDeviceConnectionDescriptorDto>.Response SendRequestDeviceConnectionDescriptor(SendRequestDeviceConnectionDescriptor request, string authId);

		Request<bool>.Response SendFrame(SendFrame request, string authId);
	}
}

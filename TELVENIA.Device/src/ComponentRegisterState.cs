namespace TELVENIA.Device {
	/// <summary>
	/// State of registering component with a panel using request-progam (PROGric)
	/// </summary>
	public enum ComponentRegisterState {
		/// <summary>
		/// Starting RP mode
		/// </summary>
		ModeStarting,
		/// <summary>
		/// RP mode started
		/// </summary>
		ModeStarted,
		/// <summary>
		/// Received register request
		/// </summary>
		ReceivedRequest,
		/// <summary>
		/// Confirmed request for new registering (send Acceptance P-FRAME)
		/// </summary>
		SentAcceptedNew,
		/// <summary>
		/// Confirmed request for overwriting existing registering (send Acceptance P-FRAME)
		/// </summary>
		SentAcceptedOverwrite,
		/// <summary>
		/// Received new IOM data (follows Acceptance P-FRAME)
		/// </summary>
		ReceivedAckOk,
		/// <summary>
		/// Received corrupt IOM data (follows Acceptance P-FRAME)
		/// </summary>
		ReceivedAckFailed,
		/// <summary>
		/// Waiting for IOM contents
		/// </summary>
		WaitForIomData,
		/// <summary>
		/// Stopping RP mode
		/// </summary>
		ModeStopping,
		/// <summary>
		/// RP mode stopped
		/// </summary>
		ModeStopped,
		/// <summary>
		/// Dialog from panel received, waiting for input from user
		/// </summary>
		ModeDialog,
		/// <summary>
		/// Registering ended and the central is back in its former mode
		/// </summary>
		Successful
	}
}

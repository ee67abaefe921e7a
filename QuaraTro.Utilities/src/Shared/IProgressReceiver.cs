using System;

namespace QuaraTro.Utilities.Shared
{
	/// <summary>
	/// Simple interface defining whether or not an operation was aborted or not.
	/// </summary>
	/// <remarks>
	/// Typically this interface is implemented by an object which traces the state of usually console 
	/// or background operations. It can them be used to poll if the users has prsesed "abort" within a 
	/// UI, like a progress-bar.
	/// </remarks>
	public interface IProgressReceiver : IInvokeHandler
	{
		/// <summary>
		/// Sets the range that later ProgressChanged values are expected to fall in.
		/// </summary>
		void ProgressInit(int min, int max);

		/// <summary>
		///This method is called by implementors of the IOperation interface, when
		///their work has stopped. Again, this is used as an easy way to inform the
		///receiver that the operation has stopped. 
		/// </summary>
		/// <param name="success"></param>
		void ProgressFinished(bool success);

		/// <summary>
		/// This method is called by implementors of the IOperation interface, when
		/// they have caught an exception that ruins their work.
		/// </summary>
		/// <remarks>
		/// <b>NOTE NO EXCEPTION MAY BE PASSED ON THROUGH THREADING CONTEXTs AS THIS WILL 
		/// CAUSE THE MARSHALING TO ESTABLISH THE SAME REMOTE STACK SEVERAL TIMES 
		/// RESULTING IN STACK-OVERFLOWS.
		/// 
		/// Instead of passing the exception itself this method is intended such that the 
		/// implementation itself logs the exception, e.g. using the Microsoft Exception 
		/// Handling and Logging Block.
		/// </b>
		/// </remarks>
		/// <param name="success"></param>
		/// <param name="ex"></param>
		void ProgressFinished(bool success, Exception ex);

		/// <summary>
		///  This method is called by implementors of the IOperation interface, when
		///  they want to report that they have processed an item. 
		/// </summary>
		/// <param name="value"></param>
		void ProgressChanged(int value);


		/// <summary>
		///This method is called by implementors of the IOperation interface, when
		///they want to log a message to the user interface.
		/// </summary>
		/// <param name="message"></param>
		void ProgressMessageLogged(string message);

		/// <summary>
		/// The last value passed to ProgressChanged.
		/// </summary>
		int CurrentProgress { get; }

		/// <summary>
		/// Defines wheter or not to receive notification upon whenever the abort operation has been requested by the user or not.
		/// </summary>
		/// <remarks>
		/// If true then the class implementing this interface will receive
		/// CanceledTo(bool) when a client object requests "Cancel" of the operation
		/// through Cancel().
		/// </remarks>
		bool CanAbort { set; }

		/// <summary>
		/// Defines wheter or not the implementation desires to abort the continuing work in progress
		/// </summary>
		bool AbortOperation { get; }

		/// <summary>
		/// A text message is passed instead of an exception, for the same marshalling reason given
		/// for ProgressFinished.
		/// </summary>
		void ShowError(string message);
	}
}

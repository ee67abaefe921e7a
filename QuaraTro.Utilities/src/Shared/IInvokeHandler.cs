using System;

namespace QuaraTro.Utilities.Shared
{
	/// <summary>
	/// Defines an Interafce, which can be implemented to define the invocation behaviour of an object. 
	/// </summary>
	/// <remarks>
	/// Inspired by .NET 4.0 Task Paralell Libary (TPL) definitions.
	/// </remarks>
	public interface IInvokeHandler
	{
		/// <summary>
		/// If true, then invocation is requied, this implementation must Override this behaviour and return false,
		/// if it does not wish to have any synchonization performed by consumers of this object.
		/// </summary>
		bool InvokeRequired
		{
			// False means consumers may call members directly without marshalling.
			get;
		}

		/// <summary>
		/// Synchonously invokes the passed delegate, mehod can be called without concern for thread safety or GUI concern.
		/// </summary>
		/// <remarks>
		/// The function must either block, untill method has run to completeion  on its sepperate thread, or execute method within calling thread.
		/// </remarks>
		/// <param name="method">The method to invoke (cannot be null).</param>
		/// <returns></returns>
		object Invoke(Delegate method);


		/// <summary>
		/// Same contract as Invoke(Delegate), with args passed to the method.
		/// </summary>
		object Invoke(Delegate method, params object[] args);

		/// <summary>
		/// Asynchonously invokes the passed delegate, mehod can be called without concern for thread safety or GUI concern.
		/// </summary>
		/// <remarks>
		/// The function must either block, untill method has run to completeion  on its sepperate thread, or execute method within calling thread.
		/// A IAsyncResult is returned to be allow invocation of the BeginInvoke method to be reverserd via a call to EndInvoke at a later time.
		/// </remarks>
		/// <param name="method">The method to invoke (cannot be null).</param>
		/// <returns></returns>
		IAsyncResult BeginInvoke(Delegate method);

		/// <summary>
		/// Same contract as BeginInvoke(Delegate), with args passed to the method.
		/// </summary>
		IAsyncResult BeginInvoke(Delegate method, params object[] args);
	}

}

/*
 * Three kinds of starting-operation error whose ToString gives the text shown for them. The two
 * unreachable kinds copy the given components and list their full names, one per line, inside a
 * localized format string. The third wraps an exception and shows its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TELVENIA.Device.Components;

namespace TELVENIA.Device
{
	public class RepeaterUnreachable : IStartingOperationError
	{
		private List< Repeater > _repeaters = null;

		private RepeaterUnreachable()
		{
			_repeaters = new List< Repeater >();
		}

		/// <summary>
		/// Each element is cast to Repeater, so any other kind of component throws
		/// InvalidCastException during construction.
		/// </summary>
		public RepeaterUnreachable( IEnumerable<Component> rep )
		{
			_repeaters = new List< Repeater >();
			foreach( Component c in rep )
				_repeaters.Add( ( Repeater ) c );
		}

		public override string ToString()
		{
            return string.Format(Strings.StartingOperationUnreachableExceptionRepeaters,
				string.Join( "\n", ( from c in _repeaters select c.FullName ).ToArray() )
            );
		}
	}

	public class ComponentUnreachable : IStartingOperationError
	{
		private List< Component > _components = null;

		private ComponentUnreachable()
		{
			_components = new List< Component >();
		}

		/// <summary>
		/// Copies the sequence into its own list at construction.
		/// </summary>
		public ComponentUnreachable( IEnumerable<Component> comp )
		{
			_components = new List< Component >();
			foreach( Component c in comp )
				_components.Add( c );
		}

		public override string ToString()
		{
            return string.Format(Strings.StartingOperationUnreachableExceptionComponents,
				string.Join( "\n", ( from c in _components select c.FullName ).ToArray() )
            );
		}
	}

	public class SOPExceptionError : IStartingOperationError
	{
		private Exception _exception = null;

		private SOPExceptionError()
		{
			_exception = null;
		}

		public SOPExceptionError( Exception ex )
		{
			_exception = ex;
		}

		/// <summary>
		/// A null exception gives a fixed text; otherwise only the exception's message is shown,
		/// without its type or stack trace.
		/// </summary>
		public override string ToString()
		{
			if( _exception == null )
				return "An unspecified starting operation exception occurred.";
			else
				return String.Format( "An exception occurred: {0}", _exception.Message );
		}
	}

}

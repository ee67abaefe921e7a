/*
 * Declares an error type whose ToString is redeclared with new, hiding object's member.
 */
using System;

namespace TELVENIA.Device {
	public interface IStartingOperationError {
		new String ToString();
	}
}

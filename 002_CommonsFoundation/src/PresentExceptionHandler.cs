/*
 * Delegate type for callbacks that receive an exception to handle or display.
 */
namespace Commons.Foundation
{
	using System;

	public delegate void PresentExceptionHandler(Exception ex);
}

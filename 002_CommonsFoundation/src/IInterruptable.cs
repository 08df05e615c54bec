/*
 * Declares a two-method contract for switching an implementer on and off.
 */
namespace Commons.Foundation
{
	public interface IInterruptable
	{
		void Enable();

		void Disable();
	}
}

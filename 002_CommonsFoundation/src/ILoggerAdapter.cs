/*
 * Single-method sink that Logger forwards every formatted debug message to.
 */
namespace Commons.Foundation
{
	public interface ILoggerAdapter
	{
		void Debug(string message);
	}
}

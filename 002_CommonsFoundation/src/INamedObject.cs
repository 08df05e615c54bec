/*
 * Contract for objects that expose a string name that can be read and written.
 */
namespace Commons.Foundation
{
	public interface INamedObject
	{
		string Name
		{
			get;
			set;
		}
	}
}

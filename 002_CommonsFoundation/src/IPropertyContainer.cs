/*
 * Contract for objects whose values are read and written by a string key.
 */
namespace Commons.Foundation
{

	public interface IPropertyContainer
	{
		object GetProperty(string name);

		void SetProperty(string name, object value);
	}
}

/*
 * Pairs a name with a nullable integer, so an absent number can be represented.
 */
namespace Commons.Foundation
{
	public class NameNumberValue : NameValueObject<int?>
	{
	}
}

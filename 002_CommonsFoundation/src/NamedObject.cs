/*
 * Implements INamedObject by storing the name in an auto-property.
 */
namespace Commons.Foundation
{
	public class NamedObject : INamedObject
	{
		#region INamedObject implementation

		public string Name
		{
			get;
			set;
		}
		#endregion
	}
}

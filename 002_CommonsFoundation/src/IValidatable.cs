namespace Commons.Foundation
{
	/// <summary>
	/// Interface for externally defining the validation strategy of the object.
	/// </summary>
	public interface IValidatable
	{
		/// <summary>
		/// Validate the instance.
		/// <para>This interface is used for defining external validation logic.</para>
		/// </summary>
		void Validate();
	}
}

namespace Commons.Foundation
{
	using System.ComponentModel;

	/// <summary>
	/// Provides information whether a property has an error.
	/// </summary>
	public interface IObjectErrorInfo : IDataErrorInfo
	{
		/// <summary>
		/// Raised when the error state of a property changes.
		/// </summary>
		event PropertyErrorChanged PropertyErrorChanged;
	}

	/// <summary>
	/// Gives the property name and the object whose error changed.
	/// </summary>
	public delegate void PropertyErrorChanged(string propertyName, IObjectErrorInfo obj);
}

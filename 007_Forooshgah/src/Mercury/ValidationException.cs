using System;

namespace Mercury.Framework
{
    /// <summary>Thrown by Confirm when the entity is not valid; the message lists its errors.</summary>
    public class ValidationException : ApplicationException
    {
        public ValidationException(string message) : base(message) { }
    }
}

using System;

namespace Commons.Foundation.Collections
{
    /// <summary>
    /// Disables the given object until disposed, for use in a using block.
    /// </summary>
    public class Interrupt : IDisposable
    {
        private IInterruptable interruptable;

        public Interrupt(IInterruptable interruptable)
        {
            this.interruptable = interruptable;
            interruptable.Disable();
        }

        public void Dispose()
        {
            interruptable.Enable();
        }
    }
}

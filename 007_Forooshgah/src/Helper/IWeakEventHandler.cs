/*
 * Exposes a handler typed to an EventArgs subclass TE through one read-only property.
 */
using System;

namespace Forooshgah.Helper
{
    public interface IWeakEventHandler<TE> where TE : EventArgs
    {
        EventHandler<TE> Handler { get; }
    }
}

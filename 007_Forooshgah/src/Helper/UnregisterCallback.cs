/*
 * A delegate that receives an EventHandler<TE>, the same handler type that IWeakEventHandler
 * exposes.
 */
using System;

namespace Forooshgah.Helper
{
    public delegate void UnregisterCallback<TE>(EventHandler<TE> eventHandler)
        where TE : EventArgs;
}

using System;
using System.Reflection;

namespace Forooshgah.Helper
{
    static class EventHandlerUtils
    {
        /// <summary>
        /// A handler that holds its target weakly, so the event does not keep the target alive.
        /// Once the target is gone, the next event detaches the handler through unregister.
        /// </summary>
        public static EventHandler<TE> MakeWeak<TE>(EventHandler<TE> eventHandler, UnregisterCallback<TE> unregister)
            where TE : EventArgs
        {
            return new WeakEventHandler<TE>(eventHandler, unregister).Handler;
        }

        class WeakEventHandler<TE> : IWeakEventHandler<TE> where TE : EventArgs
        {
            readonly WeakReference _target;
            readonly MethodInfo _method;
            UnregisterCallback<TE> _unregister;

            public WeakEventHandler(EventHandler<TE> eventHandler, UnregisterCallback<TE> unregister)
            {
                _target = new WeakReference(eventHandler.Target);
                _method = eventHandler.Method;
                _unregister = unregister;
                Handler = Invoke;
            }

            public EventHandler<TE> Handler { get; }

            void Invoke(object sender, TE e)
            {
                var target = _target.Target;
                if (target != null || _method.IsStatic)
                {
                    _method.Invoke(target, new object[] { sender, e });
                    return;
                }
                _unregister?.Invoke(Handler);
                _unregister = null;
            }
        }
    }
}

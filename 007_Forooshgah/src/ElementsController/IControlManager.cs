/*
 * Declares one contract: registering events for controls of a given runtime Type.
 */
using System;

namespace Forooshgah.ElementsController
{
    public interface IControlManager
    {
        void RegisterEvent(Type typeOfControl);
    }
}

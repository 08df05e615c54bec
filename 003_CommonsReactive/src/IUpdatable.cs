/*
 * Declares two distinct interfaces, each requiring only a parameterless Update method.
 */
namespace Commons.Reactive
{
    public interface IUpdater
    {
        void Update();
    }

    public interface IUpdatable
    {
        void Update();
    }
}

/*
 * Declares a one-method contract for adding an empty group under a key.
 */
namespace Commons.Reactive
{
    public interface IGrouper
    {
        void AddEmptyGroup(object key);
    }
}

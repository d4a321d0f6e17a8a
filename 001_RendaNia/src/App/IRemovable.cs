/*
 * Declares a one-method contract that takes a string value to remove.
 */
namespace App {
    public interface IRemovable
    {
        void Remove(string value);
    }
}

/*
 * Declares a one-method contract that takes a string value to append.
 */
namespace App {
    public interface IAppendable
    {
        void Append(string value);
    }
}

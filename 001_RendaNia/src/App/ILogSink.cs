/*
 * Pairs Remove and Append on strings, with the same signatures as IRemovable and IAppendable but
 * without inheriting either.
 */
namespace App {
    public interface ILogSink
    {
        void Remove(string value);
        void Append(string value);
    }
}

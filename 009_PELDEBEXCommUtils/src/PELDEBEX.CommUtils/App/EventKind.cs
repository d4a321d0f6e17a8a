/*
 * Kinds of change event, where Unknown is zero and is what an unset field holds.
 */
namespace App
{
    public enum EventKind
    {
        Unknown = 0,
        Connected = 1,
        Disconnected = 2,
        Added = 3,
        Removed = 4,
        Changed = 5,
    }
}

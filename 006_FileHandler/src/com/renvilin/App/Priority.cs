/*
 * Four priority levels, declared from lowest to highest.
 */
namespace FileHandler
{
    public enum Priority
    {
        /// <summary>
        /// Values default to 0 here and rise by one per member.
        /// </summary>
        Lowest,
        Low,
        Normal,
        High
    }
}

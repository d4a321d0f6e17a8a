/*
 * Declares an empty public class with no members in CommUtils.
 */
namespace CommUtils
{
    public class ErrorCodes
    {
    }
}

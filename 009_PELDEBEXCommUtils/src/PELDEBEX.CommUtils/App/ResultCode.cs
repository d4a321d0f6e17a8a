/*
 * Negative members are errors and positive ones are success or partial success, while zero, the
 * default, is unnamed.
 */
namespace App
{
    public enum ResultCode
    {
        ErrorEight = -8,
        ErrorSeven = -7,
        ErrorTwo = -2,
        Success = 1,
        Partial = 2,
    }
}

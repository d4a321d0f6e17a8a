/*
 * Device or process status values, where Idle is zero and is the default for any unset field.
 */
namespace App
{
    public enum StatusCode
    {
        Idle = 0,
        Ready = 1,
        Busy = 2,
        Failed = 3,
    }
}

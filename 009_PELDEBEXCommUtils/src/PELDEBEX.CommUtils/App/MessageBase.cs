namespace App
{
    /// <summary>
    /// Base of the message classes (BinaryPayload).
    /// </summary>
    public abstract class MessageBase
    {
    }
}

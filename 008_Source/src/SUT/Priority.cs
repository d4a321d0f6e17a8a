namespace App
{
    public enum Priority
    {
        Low,
        Normal,
        High,
        Critical
    }
}

namespace App
{
    public enum Priority
    {
        Lowest,
        Low,
        Normal,
        High
    }
}

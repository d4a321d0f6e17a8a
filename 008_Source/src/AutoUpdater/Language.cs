namespace App
{
    /// <summary>
    /// Labels of the program by number, from the event texts of the language file
    /// </summary>
    public static class Language
    {
        public static string getLabel(int number)
        {
            return TraceBuffer.FindValue(number.ToString());
        }
    }
}

/*
 * Holds one string under an ID that is fixed after construction, keeping its first text as a
 * default while the current text can be replaced.
 */
namespace App
{
    internal class LocalizedString
    {
        private string id;
        private string text;
        private string defaultText;

        public LocalizedString(string id, string text)
        {
            ID = id;
            Text = text;
            // Text and DefaultText start equal; later writes to Text leave DefaultText unchanged.
            DefaultText = text;
        }

        public string ID
        {
            get
            {
                return id;
            }
            private set
            {
                this.id = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            // The only public setter on the class.
            set
            {
                text = value;
            }
        }

        public string DefaultText
        {
            get
            {
                return defaultText;
            }
            private set
            {
                defaultText = value;
            }
        }
    }
}

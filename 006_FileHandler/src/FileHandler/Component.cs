/*
 * Holds one component's path, its optional flag and its selection text, which start as empty or
 * false.
 */
namespace FileHandler {
    public class Component {
        public string Path;
        public bool Optional;
        public string Selections;

        public Component() {
            Path = string.Empty;
            Optional = false;
            Selections = string.Empty;
        }
    }
}

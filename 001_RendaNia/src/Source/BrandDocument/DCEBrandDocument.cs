/*
 * Builds a fixed look-and-feel structure, with two window elements and six image elements, into
 * the inherited m_windows and m_images collections, then hands it with a root comment to the
 * inherited document creator. The reading side looks up every setting through the inherited
 * GetOptionValue with a triple of element kind, element name and option name. It applies those
 * settings to WPF windows, resolves images to bitmaps and returns window settings and colour
 * lists. Most failures are rethrown as a new Exception that carries only the inner message in its
 * text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Controls;

namespace RendaNia.Branding
{
    /// <summary>
    /// Brand document for the DCE application; enum member names are lowercased or parsed to form
    /// the element and option names used in lookups.
    /// </summary>
    public class DCEBrandDocument : BrandDocument
    {
        #region Windows

        /// <summary>
        /// Enumeration containing different windows.
        /// </summary>
        public enum Windows
        {
            /// <summary>
            /// SetWindowStyle and GetWindowSetting lowercase these names, so MAIN looks up the
            /// window element "main" built in BuildMainWindow; a new member needs a window element
            /// with the matching lowercase name.
            /// </summary>
            MAIN,
            EVENT
        }

        #endregion

        #region Images

        /// <summary>
        /// Enumeration containing different images.
        /// </summary>
        public enum Images
        {
            /// <summary>
            /// Returned by GetImageType when no member name contains the requested name.
            /// </summary>
            UNDEFINED,
            /// <summary>
            /// GetImage hands the member name to ParseElementVariables; when the first token it
            /// yields is "image", the image element is looked up directly by the second token.
            /// </summary>
            IMAGE_ERROR_ICON,
            IMAGE_WARNING_ICON,
            IMAGE_MESSAGE_ICON,
            IMAGE_CLEAR_ICON,
            /// <summary>
            /// If the first parsed token is not "image", GetImage takes the indirect path: the
            /// option named by the three tokens holds the logical image name, and that image's
            /// location is read next.
            /// </summary>
            FUNCTION_SAVE_FILE_ICON
        }

        #endregion

        /// <summary>
        /// Enumerate different window settings.
        /// </summary>
        public enum WindowSettings
        {
            /// <summary>
            /// GetWindowSetting lowercases these into option names, so WIDTH reads the "width"
            /// option.
            /// </summary>
            TITLE,
            WIDTH,
            HEIGHT,
            STARTMAXIMIZED,
            TEXT,
            FONT
        }

        #region Variables

        /// <summary>
        /// Name of the brand document built with this class.
        /// </summary>
        private const string m_name = "DCE";

        /// <summary>
        /// Root comment written to the beginning of the document.
        /// </summary>
        private const string m_rootComment = "This file contains definitions for custom look & feel of DCE application.";
        
        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public DCEBrandDocument()
        {
        }

        #region Building brand document element structure.

        /// <summary>
        /// Build brand document structure.
        /// </summary>
        private void BuildBrandDocument()
        {
            // Windows are built before images; an exception from either stops the build and is
            // rethrown with its message appended.
            try
            {
                BuildWindows();
                BuildImages();
            }
            catch(Exception excep)
            {
                throw new Exception("Failed to build new brand document structure. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Build windows.
        /// </summary>
        private void BuildWindows()
        {
            try
            {
                // The main window is added before the event window, so it comes first in
                // m_windows.
                m_windows.Add(BuildMainWindow());

                m_windows.Add(BuildEventWindow());
            }
            catch (Exception excep)
            {
                throw new Exception("Failed to build DCE windows. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Build main window.
        /// </summary>
        private Window BuildMainWindow()
        {
            Window window = null;
            Option option = null;

            window = new Window("main");

            // The title is the brand name constant "DCE"; the main window gets no icon option, so
            // SetWindowStyle leaves its icon unchanged.
            option = new Option("title", m_name);
            window.AddElement(option);

            option = new Option("width", "640");
            window.AddElement(option);

            option = new Option("height", "480");
            window.AddElement(option);

            // SetWindowStyle maximizes only on "1", so "0" keeps the window in its normal state.
            option = new Option("startmaximized", "0");
            window.AddElement(option);

            return window;
        }

        /// <summary>
        /// Build event window.
        /// </summary>
        private Window BuildEventWindow()
        {
            Window window = null;
            Option option = null;

            window = new Window("event");

            // The value is a logical image name, not a path; SetWindowStyle resolves it through
            // the location option of the image element named "application_icon" built in
            // BuildImages.
            option = new Option("icon", "application_icon");
            window.AddElement(option);

            option = new Option("title", "DCE Event Reporting");
            window.AddElement(option);

            option = new Option("width", "640");
            window.AddElement(option);

            option = new Option("height", "480");
            window.AddElement(option);

            option = new Option("startmaximized", "0");
            window.AddElement(option);

            // SetWindowStyle turns this string into a FontFamily with FontFamilyConverter.
            option = new Option("font", "Times New Roman");
            window.AddElement(option);

            return window;
        }

        /// <summary>
        /// Build brand document images.
        /// </summary>
        private void BuildImages()
        {
            try
            {
                Image image = null;
                Option option = null;

                // Image element names are what window icon options and GetImage lookups refer to.
                image = new Image("application_icon");

                // m_baseDirectory is joined by plain concatenation, so the stored location is only
                // well formed if it ends with a path separator.
                option = new Option("location", m_baseDirectory + "Images\\about.ico");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("save_all_icon");

                option = new Option("location", m_baseDirectory + "Images\\save_all.png");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("exit_icon");

                option = new Option("location", m_baseDirectory + "Images\\remove.png");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("error_icon");

                option = new Option("location", m_baseDirectory + "Images\\msg_error.png");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("warning_icon");

                option = new Option("location", m_baseDirectory + "Images\\msg_warning.png");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("message_icon");

                option = new Option("location", m_baseDirectory + "Images\\msg_info.png");
                image.AddElement(option);
                m_images.Add(image);
            }
            catch (Exception excep)
            {
                throw new Exception("Failed to build DCE images. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Build color sets for covenient access to different color sets.
        /// </summary>
        private void BuildColorSets()
        {

        }

        #endregion

        /// <summary>
        /// Reset variables.
        /// </summary>
        private void ResetVariables(ref string s1, ref string s2, ref string s3, ref string s4)
        {
            s1 = string.Empty;
            s2 = string.Empty;
            s3 = string.Empty;
            s4 = string.Empty;
        }

        /// <summary>
        /// Create brand document.
        /// </summary>
        public void CreateNewBrandDocument()
        {
            // m_windows and m_images are filled only by BuildBrandDocument in this class, so it
            // must run before the inherited overload that takes the root comment; nothing here
            // clears them first, so a second call adds the windows and images again.
            try
            {
                // Build brand doc.
                BuildBrandDocument();

                // Create new basic brand document.
                CreateNewBrandDocument(m_rootComment);
            }
            catch (Exception excep)
            {
                throw new Exception("Failed to create new brand document. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Read settings from brand document.
        /// </summary>
        public void ReadSettingsFromBrandDocument()
        {
            // Only the message of a failure is kept in the rethrown exception.
            try
            {
                // Read settings from the file.
                ReadSettingsFromFile(BrandDocumentType.DCE);
            }
            catch(Exception excep)
            {
                throw new Exception(excep.Message);
            }
        }

        /// <summary>
        /// Set window style by window type.
        /// </summary>
        /// <param name="windowType"></param>
        public void SetWindowStyle(Windows windowType, System.Windows.Window window)
        {
            // Each setting is read from the window element named by the lowercased enum value; an
            // empty value leaves that window property as it is.
            try
            {
                // Temporal getter string.
                string value = string.Empty;

                // Read icon path.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "icon");
                // Example for EVENT: the icon option gives "application_icon", whose location is
                // m_baseDirectory followed by "Images\about.ico".
                if (!value.Equals(string.Empty))
                {
                    // Icon path.
                    string iconPath = GetOptionValue("image", value, "location");

                    // Parse full path.
                    if (!Path.IsPathRooted(iconPath))
                    {
                        // Only relative locations get the base directory prefix; rooted ones are
                        // used as stored.
                        iconPath = m_baseDirectory + iconPath;
                    }

                    // Uri.
                    Uri uri = new Uri(iconPath, UriKind.RelativeOrAbsolute);
                    // Set icon.
                    window.Icon = BitmapFrame.Create(uri);
                }

                // Read title.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "title");
                if (!value.Equals(string.Empty))
                {
                    // Set title.
                    window.Title = value;
                }

                // Parse width.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "width");
                if (!value.Equals(string.Empty))
                {
                    double width = 0.0;
                    // TryParse uses the current culture; "640" gives 640.0, while a value such as
                    // "abc" throws here, after the icon and title are already applied and before
                    // font and maximize are.
                    if (!double.TryParse(value, out width))
                    {
                        throw new Exception("Failed to parse width.");
                    }
                    else
                    {
                        // Set width.
                        window.Width = width;
                    }
                }

                // Parse height.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "height");
                if (!value.Equals(string.Empty))
                {
                    double height = 0.0;
                    if(!double.TryParse(value, out height))
                    {
                        throw new Exception("Failed to parse height.");
                    }
                    else
                    {
                        // Set height.
                        window.Height = height;
                    }
                }

                // Font.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "font");
                // An unknown font name goes through the converter as is; a conversion failure is
                // rethrown below as a window style failure.
                if(!value.Equals(string.Empty))
                {
                    // Create new converter.
                    FontFamilyConverter converter = new FontFamilyConverter();
                    // Create new font family.
                    FontFamily fontFamily = (FontFamily)converter.ConvertFromString(value);
                    // Set font family.
                    window.FontFamily = fontFamily;
                }

                // Start maximized.
                value = GetOptionValue("window", windowType.ToString().ToLower(), "startmaximized");
                if (!value.Equals(string.Empty))
                {
                    // Only the exact string "1" maximizes; any other value, including "0" or
                    // "true", leaves WindowState unchanged, and this never restores a maximized
                    // window.
                    if (value.Equals("1"))
                    {
                        window.WindowState = WindowState.Maximized;
                    }
                }
            }
            catch(Exception excep)
            {
                throw new Exception("Failed to set window style. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Get an image based on provided enumeration.
        /// </summary>
        /// <param name="image"></param>
        public BitmapImage GetImage(Images image)
        {
            // Resolves an image enum to its location in two steps, then loads it only if the file
            // exists; both an empty location and a missing file give null.
            try
            {
                string tokenOne = string.Empty;
                string tokenTwo = string.Empty;
                string tokenThree = string.Empty;

                // Parse tokens from image enum.
                ParseElementVariables(image.ToString(), ref tokenOne, ref tokenTwo, ref tokenThree);

                // Image path.
                string imagePath = string.Empty;

                // Indirect path: the option value is the logical image name, which is then
                // resolved through its image element's location.
                if (!tokenOne.Equals("image"))
                {
                    // Get value.
                    string item = GetOptionValue(tokenOne, tokenTwo, tokenThree);

                    // Get image path based on the option value. Value tells the logical name of the image in document.
                    imagePath = GetOptionValue("image", item, "location");
                }
                else
                {
                    // Get image path.
                    imagePath = GetOptionValue("image", tokenTwo, "location");
                }

                // If path is empty, return null.
                if(imagePath.Equals(string.Empty))
                {
                    // An empty location means the image is not defined in the document.
                    return null;
                }

                // Relative locations are resolved against the base directory, as in
                // SetWindowStyle.
                if(!Path.IsPathRooted(imagePath))
                {
                    imagePath = m_baseDirectory + imagePath;
                }

                // Check file exists.
                if(File.Exists(imagePath))
                {
                    // Create image.
                    BitmapImage img = new BitmapImage();
                    // UriSource must be set between BeginInit and EndInit; the single-argument Uri
                    // constructor needs an absolute path, so a relative result throws and is
                    // rewrapped below.
                    img.BeginInit();
                    img.UriSource = new Uri(imagePath);
                    img.EndInit();
                    return img;
                }

                // Failed to get image.
                return null;
            }
            catch(Exception excep)
            {
                throw new Exception("Failed to get image. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Get enumeration of a image.
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public Images GetImageType(string imageName)
        {
            // Get all enum values.
            var members = Enum.GetNames(typeof(Images));

            // Enumeration for return.
            Images image = Images.UNDEFINED;

            // Find from member list.
            foreach(string s in members)
            {
                // The match is a case-insensitive substring test in declaration order:
                // "error_icon" becomes "ERROR_ICON" and matches IMAGE_ERROR_ICON, while "icon"
                // also matches IMAGE_ERROR_ICON first, and an empty name matches UNDEFINED; a null
                // name throws.
                if(s.Contains(imageName.ToUpper()))
                {
                    image = (Images)Enum.Parse(typeof(Images), s);
                    break;
                }
            }

            // Return enumeration.
            return image;
        }

        /// <summary>
        /// Get window settings.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public string GetWindowSetting(Windows window, WindowSettings setting)
        {
            try
            {
                string value = string.Empty;
                // Example: MAIN with WIDTH looks up ("window", "main", "width"), which is "640" in
                // the document built here.
                value = GetOptionValue("window", window.ToString().ToLower(), setting.ToString().ToLower());
                return value;
            }
            catch(Exception excep)
            {
                throw new Exception("Failed to get window setting. Reason: " + excep.Message);
            }
        }

        /// <summary>
        /// Get a set of colors matching provided name.
        /// </summary>
        /// <param name="name"></param>
        public List<string> GetColors(string name)
        {
            // The result is never null: no matching set gives an empty list, and all sets with the
            // exact, case-sensitive name contribute their colours in order.
            List<string> colors = new List<string>();

            foreach(BrandDocumentElement element in m_colorsets)
            {
                // Sets should have different unique name.
                if(element.Name.Equals(name))
                {
                    // Get children -> colors.
                    foreach(BrandDocumentElement colorElement in element.Children)
                    {
                        // Store value.
                        colors.Add(((Option)colorElement).Value);
                    }
                }
            }
            
            return colors;
        }

        #endregion
    }
}

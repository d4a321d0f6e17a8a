/*
 * Builds and reads a branding definition for the application's windows and images. On creation it
 * fills the inherited window and image lists with default entries, then calls the base class with
 * a root comment. Later lookups go through the inherited GetOptionValue, keyed by group, element
 * name and option name. Windows refer to images by name rather than by path, so an icon is found
 * in two steps: the window's "icon" value names an image element, and that element's "location"
 * option holds the file path. Most public methods rethrow failures as a new Exception that keeps
 * only the inner message.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;

namespace RendaNia.Branding
{
    public class SUTBrandDocument : Branding.BrandDocument
    {
        /// <summary>
        /// Used as the default title of the "main" window.
        /// </summary>
        private const string _Name = "Loader";
        /// <summary>
        /// Passed to the base CreateNewBrandDocument overload as the document's root comment.
        /// </summary>
        private const string _rootComment = "This file contains definitions for custom look & feel of the application.";

        /// <summary>
        /// Lookups lower-case these names to get the window element name, e.g. MAIN becomes "main",
        /// which matches the element built by BuildMainWindow.
        /// </summary>
        public enum Windows : int 
        { 
            MAIN = 0, 
            EVENT
        };
        /// <summary>
        /// GetImage passes the enum name to ParseElementVariables to choose which element and
        /// option to read; GetImageType returns UNDEFINED when no name matches.
        /// </summary>
        public enum Images : int 
        {
            UNDEFINED = 0, 
            WINDOW_MAIN_ICON =1, 
            WINDOW_MAIN_LOGO,
            WINDOW_EVENT_ICON,
            IMAGE_ERROR_ICON,
            IMAGE_WARNING_ICON,
            IMAGE_MESSAGE_ICON,
            IMAGE_CLEAR_ICON,
            IMAGE_SAVE_FILE_ICON
        };
        /// <summary>
        /// Lower-cased to form the option name, so TITLE reads "title". No window built here sets
        /// "text", and only the event window sets "font".
        /// </summary>
        public enum WindowSettings : int 
        { 
            TITLE = 0,
            WIDTH, 
            HEIGHT, 
            STARTMAXIMIZED, 
            TEXT,
            FONT
        };

        #region Ctors
        public SUTBrandDocument()
            : base()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Windows are built before images. If either step fails, only the failure's message is
        /// carried into the new exception.
        /// </summary>
        private void BuildBrandDocument()
        {
            try
            {
                BuildWindows();
                BuildImages();
            }
            catch(Exception ex)
            {
                throw new Exception("Failed to build new brand document structure. Reason: " + ex.Message);
            }
        }
        private void BuildWindows()
        {
            try
            {
                // Each call appends to the list, so building again adds a second "main" and
                // "event" element rather than replacing the first ones.
                m_windows.Add(BuildMainWindow());
                m_windows.Add(BuildEventWindow());
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to build windows. Reason: " + ex.Message);
            }
        }
        private Window BuildMainWindow()
        {
            Window window = null;
            Option option = null;

            // The name must stay "main", because SetWindowStyle and GetWindowSetting look it up as
            // Windows.MAIN lower-cased.
            window = new Window("main");

            // The value is the name of an image element created in BuildImages, not a file path.
            option = new Option("icon", "application_icon");
            window.AddElement(option);

            option = new Option("title", _Name);
            window.AddElement(option);

            option = new Option("logo", "application_logo");
            window.AddElement(option);

            // Sizes are stored as strings; SetWindowStyle converts them with Double.TryParse and
            // throws if that fails.
            option = new Option("width", "640");
            window.AddElement(option);

            option = new Option("height", "480");
            window.AddElement(option);

            // SetWindowStyle maximizes only on "1"; "0" leaves the window state as it is.
            option = new Option("startmaximized", "0");
            window.AddElement(option);

            return window;
        }

        private Window BuildEventWindow()
        {
            Window window = null;
            Option option = null;

            // Must match Windows.EVENT lower-cased.
            window = new Window("event");

            option = new Option("icon", "application_icon");
            window.AddElement(option);

            option = new Option("title", "Event Reporting");
            window.AddElement(option);

            option = new Option("width", "640");
            window.AddElement(option);

            option = new Option("height", "480");
            window.AddElement(option);

            option = new Option("startmaximized", "0");
            window.AddElement(option);
  
            // Read back by SetWindowStyle, which turns it into a FontFamily through
            // FontFamilyConverter.
            option = new Option("font", "Times New Roman");
            window.AddElement(option);

            return window;
        }
        
        private void BuildImages()
        {
            try
            {
                Image image = null;
                Option option = null;

                // These element names are the values that window "icon" and "logo" options refer
                // to.
                image = new Image("application_icon");
                // No separator is inserted between m_baseDirectory and "Images\\...", so the
                // stored location is only correct if the base value already ends with one.
                option = new Option("location", m_baseDirectory + "Images\\SUTlogo.ico");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("application_logo");
                option = new Option("location", m_baseDirectory + "Images\\welvovia_logo.png");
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

                image = new Image("save_file_icon");
                option = new Option("location", m_baseDirectory + "Images\\save.png");
                image.AddElement(option);
                m_images.Add(image);

                image = new Image("clear_icon");
                option = new Option("location", m_baseDirectory + "Images\\clear.png");
                image.AddElement(option);
                m_images.Add(image);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to build CALRILIO images. Reason: " + ex.Message);
            }
        }

        private void BuildColorSets()
        {

        }

        private void ResetVariables(ref string s1, ref string s2, ref string s3, ref string s4)
        {
            s1 = string.Empty;
            s2 = string.Empty;
            s3 = string.Empty;
            s4 = string.Empty;
        }

        /// <summary>
        /// The window and image lists are filled before the base overload runs, since that overload
        /// receives only the root comment. Each call appends another full set of elements.
        /// </summary>
        public void CreateNewBrandDocument()
        {
            try
            {
                BuildBrandDocument();
                CreateNewBrandDocument(_rootComment);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to create new brand document. Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the settings as the Loader document type; any failure is rethrown with only its
        /// message.
        /// </summary>
        public void ReadSettingsFromBrandDocument()
        {
            try
            {
                ReadSettingsFromFile(BrandDocument.BrandDocumentType.Loader);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// Applies the icon, title, width, height, font and maximized state, in that order. A
        /// failure stops the remaining steps, so a bad width leaves the height, font and state
        /// unchanged. Settings that come back empty are skipped and keep the window's current
        /// value.
        /// </summary>
        public void SetWindowStyle(Windows windowType, System.Windows.Window window)
        {
            try
            {
                string temp = string.Empty;
                #region Icon
                
                // For Windows.MAIN this reads window "main", option "icon" (e.g.
                // "application_icon"). The next lookup turns that image name into a location.
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "icon");
                if (!temp.Equals(string.Empty))
                {
                    string path = GetOptionValue("image", temp, "location");

                    // A relative location is prefixed with m_baseDirectory, so icon paths resolve
                    // against the base directory and not the working directory.
                    if (!Path.IsPathRooted(path))
                    {
                        path = m_baseDirectory + path;
                    }
                    Uri iconUri = new Uri(path, UriKind.RelativeOrAbsolute);
                    window.Icon = BitmapFrame.Create(iconUri);

                }
                #endregion

                #region Title
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "title");
                if (!temp.Equals(string.Empty))
                {
                    window.Title = temp;
                }
                #endregion

                #region Width
                
                
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "width");
                if (!temp.Equals(string.Empty))
                {
                    double res = 0;
                    // TryParse follows the current culture: "640" gives 640.0, while a value such
                    // as "abc" throws.
                    if (!Double.TryParse(temp, out res))
                    {
                        throw new Exception("Failed to parse width.");
                    }
                    window.Width = res;
                }
                #endregion

                #region Height
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "height");
                if (!temp.Equals(string.Empty))
                {
                    double res = 0;
                    if (!Double.TryParse(temp, out res))
                    {
                        throw new Exception("Failed to parse height.");
                    }
                    window.Height = res;
                }
                #endregion

                #region Font
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "font");
                if (!temp.Equals(string.Empty))
                {
                    FontFamilyConverter converter = new FontFamilyConverter();
                    FontFamily family = (FontFamily)converter.ConvertFromString(temp);
                    window.FontFamily = family;
                }
                #endregion

                #region Start Maximized
                // Only the exact string "1" maximizes; any other value leaves the state untouched.
                temp = GetOptionValue("window", windowType.ToString().ToLower(), "startmaximized");
                if (!temp.Equals(string.Empty))
                {
                    if (temp.Equals("1"))
                    {
                        window.WindowState = WindowState.Maximized;

                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to set window style. Reason: "+ex.Message);
            }

        }

        /// <summary>
        /// Returns null when no location is configured or the file does not exist. Lookup errors
        /// are rethrown with their message.
        /// </summary>
        public BitmapImage GetImage(Images image)
        {
            try
            {
                string group = string.Empty;
                string name = string.Empty;
                string method = string.Empty;

                // The group, name and method filled in from the enum name decide whether the image
                // is read directly or through a window option.
                ParseElementVariables(image.ToString(), ref group, ref name, ref method);
                string imagePath = string.Empty;

                // For a group other than "image", the option value is an image name, and that name
                // is then resolved to its "location", as SetWindowStyle does for icons.
                if (!group.Equals("image"))
                {
                    string reference = GetOptionValue(group, name, method);
                    imagePath = GetOptionValue("image", reference, "location");
                }
                else
                {
                    imagePath = GetOptionValue("image", name, "location");
                }

                if (imagePath.Equals(string.Empty))
                {
                    return null;
                }

                //relative path given... -> modify
                if (!Path.IsPathRooted(imagePath))
                {
                    imagePath = m_baseDirectory + imagePath;
                }

                if (File.Exists(imagePath))
                {
                    // UriSource must be set between BeginInit and EndInit for BitmapImage to load
                    // it.
                    BitmapImage retVal = new BitmapImage();
                        retVal.BeginInit();
                        retVal.UriSource = new Uri(imagePath);
                        retVal.EndInit();
                    return retVal;
                }

                return null;
            }

            catch (Exception ex)
            {
                throw new Exception("Failed to get image. Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first enum name that contains the upper-cased input, in declared order.
        /// "error" gives IMAGE_ERROR_ICON, but "icon" gives WINDOW_MAIN_ICON because it comes
        /// first. An empty string matches UNDEFINED.
        /// </summary>
        public Images GetImageType(string imageName)
        {
            Images retVal = Images.UNDEFINED;

            foreach (String name in Enum.GetNames(typeof(Images)))
            {
                if (name.Contains(imageName.ToUpper()))
                {
                    retVal = (Images)(Enum.Parse(typeof(Images), name));
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Both enums are lower-cased to form the lookup, e.g. (EVENT, FONT) reads window "event",
        /// option "font". Other code here treats an empty result as "not set".
        /// </summary>
        public string GetWindowSetting(Windows window, WindowSettings setting)
        {
             try
             {
                string temp = string.Empty;
                temp = GetOptionValue("window", window.ToString().ToLower(), setting.ToString().ToLower());
                return temp;
             }
             catch (Exception ex)
             {
                 throw new Exception("Failed to get window setting. Reason: " + ex.Message);
             }
        }

        /// <summary>
        /// Collects the values of all children of every color set whose name matches exactly, and
        /// returns an empty list when none match. Each child is cast to Option.
        /// </summary>
        public List<string> GetColors(string name)
        {
            List<string> colors = new List<string>();

            foreach (BrandDocumentElement colorsElement in m_colorsets)
            {
                if (colorsElement.Name.Equals(name))
                {
                    foreach (BrandDocumentElement colorElement in colorsElement.Children)
                    {
                        colors.Add(((Option)colorElement).Value);
                    }
                }
            }
            return colors;
        }

        #endregion
    }
}

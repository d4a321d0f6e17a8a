using System;
using System.Collections.Generic;
using System.Linq;
using UtilkConstants = RendaNia.GlobalConstants;
using System.Windows;

namespace App
{
    /// <summary>
    /// Builds the theme groups (image entries, window settings and image file rules) and reads them
    /// back through the SettingsBase lookups. Every lookup key is an enum value written as its
    /// integer text.
    /// </summary>
    public class ThemeResources : SettingsBase
    {
        /// <summary>
        /// Constants that helps manage color themes
        /// </summary>
        #region "Constants"

        public enum Images
        {
            /// <summary>
            /// Values are implicit, so UNDEFINED is 0 and IMAGE_ERROR_ICON through
            /// FUNCTION_SAVE_FILE_ICON are 1 to 5. These numbers, written as text, are the stored
            /// keys, so inserting or reordering members changes which entries are found.
            /// </summary>
            UNDEFINED = 0,
            IMAGE_ERROR_ICON,
            IMAGE_WARNING_ICON,
            IMAGE_MESSAGE_ICON,
            IMAGE_CLEAR_ICON,
            FUNCTION_SAVE_FILE_ICON
        }

        public enum WindowSettings
        {
            /// <summary>
            /// Declaration order gives the keys: TITLE "0", WIDTH "1", HEIGHT "2", STARTMAXIMIZED
            /// "3", TEXT "4", FONT "5".
            /// </summary>
            TITLE,
            WIDTH,
            HEIGHT,
            STARTMAXIMIZED,
            TEXT,
            FONT
        }

        public enum Windows
        {
            /// <summary>
            /// As a window key in the events group, MAIN is "0" and EVENT is "1".
            /// </summary>
            MAIN,
            EVENT
        }
        #endregion

        /// <summary>
        /// Class of the constants for the themes resources (colors, skin...), which can be modified by the user or other modules.
        /// </summary>
        public ThemeResources() { }

        #region "Private Methods"
        /// <summary>
        /// Initializes all the variables
        /// </summary>
        private void InitializeGroups()
        {
            // The function groups are added before the image rules. Each level wraps failures
            // again, so a deep error carries the prefix once per level.
            try
            {
                // Initialize the functions constants group
                FunctionsConstantsGroupInit();

                // Initialize the windows constants group
                WindowsConstantsGroupInit();
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }

        /// <summary>
        /// Initializes the function constants
        /// </summary>
        private void FunctionsConstantsGroupInit()
        {
            try
            {
                m_lstDictionaries.Add(OpenDTEImages());
                m_lstDictionaries.Add(OpenDTEWindows());
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }

        /// <summary>
        /// Opens DTE images
        /// </summary>
        /// <returns>Key value pair list of images</returns>
        private StyleDefinition OpenDTEImages()
        {
            // Only error, warning, message and clear get entries, under keys "1" to "4".
            // FUNCTION_SAVE_FILE_ICON and UNDEFINED have none here.
            StyleDefinition lstOpenDTEImages = null;
            ColorValue sOpenDTEImagesEntry = null;

            // Create new object
            lstOpenDTEImages = new StyleDefinition(UtilkConstants.CONSTS_OPENDTE_IMAGES_KEY);

            // Set semaphore
            sOpenDTEImagesEntry = new ColorValue(((int)Images.IMAGE_ERROR_ICON).ToString(), UtilkConstants.CONSTS_ERROR_ICON);
            bool bRes1 = lstOpenDTEImages.Add(sOpenDTEImagesEntry);

            // Set warning
            sOpenDTEImagesEntry = new ColorValue(((int)Images.IMAGE_WARNING_ICON).ToString(), UtilkConstants.CONSTS_WARNING_ICON);
            bool bRes2 = lstOpenDTEImages.Add(sOpenDTEImagesEntry);

            // Set info
            sOpenDTEImagesEntry = new ColorValue(((int)Images.IMAGE_MESSAGE_ICON).ToString(), UtilkConstants.CONSTS_MESSAGE_ICON);
            bool bRes3 = lstOpenDTEImages.Add(sOpenDTEImagesEntry);

            // Set clear
            sOpenDTEImagesEntry = new ColorValue(((int)Images.IMAGE_CLEAR_ICON).ToString(), UtilkConstants.CONSTS_CLEAR_ICON);
            bool bRes4 = lstOpenDTEImages.Add(sOpenDTEImagesEntry);

            return lstOpenDTEImages;
        }

        /// <summary>
        /// Opens DTE Window
        /// </summary>
        /// <returns>Key value pair of text windows</returns>
        private StyleDefinition OpenDTEWindows()
        {
            // Builds the window defaults under the events group key. TEXT is stored here, but
            // ApplyWindowSettings never reads it.
            StyleDefinition lstOpenDTEWindows = null;
            // Create entry
            ColorValue sOpenDTEWindowsEntry = null;

            // Create new object
            lstOpenDTEWindows = new StyleDefinition(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY);

            // Set title
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.TITLE).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_TITLE);
            bool bRes1 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);

            // Set width
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.WIDTH).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_WIDTH);
            bool bRes2 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);

            // Set height
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.HEIGHT).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_HEIGHT);
            bool bRes3 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);

            // Set start maximized
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.STARTMAXIMIZED).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_STARTMAXIMIZED);
            bool bRes5 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);
            // Set content 
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.TEXT).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_TEXT);
            bool bRes6 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);
            // FOnt 
            sOpenDTEWindowsEntry = new ColorValue(((int)WindowSettings.FONT).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_FONT);
            bool bRes7 = lstOpenDTEWindows.Add(sOpenDTEWindowsEntry);

            return lstOpenDTEWindows;
        }

        /// <summary>
        /// Initializes the image file rules
        /// </summary>
        private void WindowsConstantsGroupInit()
        {
            try
            {
                // Each rule holds a single entry under the images id key. Its path is prefixed
                // with m_sBaseDirectory by plain concatenation, so the base directory needs a
                // trailing separator to form a valid path.
                DictionaryFile lOpenDTERule = null;
                ColorValue sOpenDTERuleEntry = null;

                // First image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_1);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_1);
                bool bRes1 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);

                // Second image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_2);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_2);
                bool bRes2 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);

                // Third image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_3);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_3);
                bool bRes3 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);

                // Fourth image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_4);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_4);
                bool bRes4 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);

                // Fifth image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_5);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_5);
                bool bRes5 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);

                // Sixth image
                lOpenDTERule = new DictionaryFile(UtilkConstants.CONSTS_OPENDTE_IMAGE_ID_6);
                sOpenDTERuleEntry = new ColorValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY, m_sBaseDirectory + UtilkConstants.CONSTS_OPENDTE_IMAGE_FILE_6);
                bool bRes6 = lOpenDTERule.Add(sOpenDTERuleEntry);
                ruleSetId.Add(lOpenDTERule);
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }

        #endregion

        #region "Public Methods"
        /// <summary>
        /// Initializes the theme resources.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Groups are appended with Add and nothing here clears m_lstDictionaries or
                // ruleSetId, so calling Initialize more than once adds them again.
                InitializeGroups();
                Initialize(@"DoNothing Invoked");
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }

        /// <summary>
        /// Loads the window settings
        /// </summary>
        public void ConfigureWindows()
        {
            try
            {
                LoadSettings(LoadCallback.Windows);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this keeps only the text of the original exception,
                // with no error prefix.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Adapt the main window to theme resource
        /// </summary>
        /// <param name="selectedWindow">window whose settings are applied</param>
        /// <param name="mainWindow">wpf window</param>
        public void ApplyWindowSettings(ThemeResources.Windows selectedWindow, Window mainWindow)
        {
            try
            {
                string lValue = string.Empty; // Result variable

                // Get Icon
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), UtilkConstants.CONSTS_EVENT_WINDOW_ICON_KEY); // Invoke
                // The icon uses its own key, not a WindowSettings value. Its value is an image id,
                // which is then resolved to a path in the images group.
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    string sIconPath = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_KEY, lValue, UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY); // Get icon path
                    if (!System.IO.Path.IsPathRooted(sIconPath)) // Is the path rooted?
                    {
                        // Plain concatenation: a base of "C:\app\" and "icons\a.ico" give
                        // "C:\app\icons\a.ico".
                        sIconPath = m_sBaseDirectory + sIconPath; // Set file path with the base directory
                    }
                    // UriKind.Absolute throws UriFormatException if the combined path is still not
                    // absolute, and the catch below wraps it.
                    Uri iconUri = new Uri(sIconPath, UriKind.Absolute);
                    mainWindow.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(iconUri); // Apply
                }

                // Get Title
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)WindowSettings.TITLE).ToString()); // Invoke
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    mainWindow.Title = lValue; // Apply
                }

                // Get Width
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)WindowSettings.WIDTH).ToString()); // Invoke
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    double tmpWidth = UtilkConstants.DNUM_WINDOW_DEFAULT_WIDTH; // Set up default width
                    // TryParse always overwrites tmpWidth and uses the current culture, so
                    // "1024.5" fails where the decimal separator is a comma. An unparsable value
                    // throws instead of keeping the window's width.
                    if (!double.TryParse(lValue, out tmpWidth)) // Is it possible to parse this value?
                    {
                        throw new Exception(UtilkConstants.ERR_DEFAULT_SIZE_NOT_PARSED);
                    }
                    // WPF rejects a negative or infinite width with an ArgumentException, which is
                    // wrapped like any other failure.
                    mainWindow.Width = tmpWidth; // Apply
                }

                // Get Height
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)WindowSettings.HEIGHT).ToString()); // Invoke
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    double tmpHeight = UtilkConstants.DNUM_WINDOW_DEFAULT_HEIGHT; // Set up default height
                    // Same rule as the width: the parse depends on the culture and throws on
                    // failure.
                    if (!double.TryParse(lValue, out tmpHeight)) // Is it possible to parse this value?
                    {
                        throw new Exception(UtilkConstants.ERR_DEFAULT_SIZE_NOT_PARSED);
                    }
                    mainWindow.Height = tmpHeight; // Apply
                }

                // Get Font
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)WindowSettings.FONT).ToString()); // Invoke
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    System.Windows.Media.FontFamilyConverter converter = new System.Windows.Media.FontFamilyConverter();

                    System.Windows.Media.FontFamily ffont = (System.Windows.Media.FontFamily)converter.ConvertFromString(lValue);
                    mainWindow.FontFamily = ffont;// Apply
                }

                // Get StartMaximized
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)WindowSettings.STARTMAXIMIZED).ToString()); // Invoke
                if (!lValue.Equals(string.Empty)) // Is there a value?
                {
                    // Only an exact match of the true constant maximizes. Any other value leaves
                    // WindowState as it was rather than forcing Normal.
                    if (lValue.Equals(UtilkConstants.CONSTS_BINARY_TRUE)) // Is it true?
                    {
                        mainWindow.WindowState = System.Windows.WindowState.Maximized; // Yes. Start maximized
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is appended as text, not set as InnerException, so
                // callers see a plain Exception with the nested details only in its message.
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }
        
        /// <summary>
        /// Gets the Icon
        /// </summary>
        /// <param name="selectedIcon">Selected Icon</param>
        /// <returns>Openedibitmap</returns>
        public System.Windows.Media.Imaging.BitmapImage GetImage(ThemeResources.Images selectedIcon)
        {
            try
            {
                string sKey = string.Empty; // Local
                string sIconID = string.Empty; // Local
                string sContainingElement = string.Empty; // Local

                // Get the icon settings
                OpenDTEIconSettings(((int)selectedIcon).ToString(), ref sKey, ref sIconID, ref sContainingElement);

                // Get OpenDTE icon path
                string sIconPath = string.Empty;
                string sElementID;
                // When the icon settings name another group, that group gives an image id, which
                // is then resolved to a path in the images group. Otherwise the id is looked up in
                // the images group directly.
                if (!sKey.Equals(UtilkConstants.CONSTS_OPENDTE_IMAGES_KEY)) // Is the key different?
                {
                    sElementID = GetSettingValue(sKey, sIconID, sContainingElement); // Get image id
                    sIconPath = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_KEY, sElementID, UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY); // Get icon path
                }
                else
                {
                    sIconPath = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_IMAGES_KEY, sIconID, UtilkConstants.CONSTS_OPENDTE_IMAGES_ID_KEY); // Get icon path
                }

                // Returns null both when no path is configured and, below, when the file is
                // missing, so callers must handle null.
                if (sIconPath.Equals(string.Empty))
                { 
                    return null;
                }

                // Check if the path is complete or relative to the base directory
                if (!System.IO.Path.IsPathRooted(sIconPath)) // Is the path rooted?
                {
                    // Relative paths are joined to the base directory by concatenation, as in the
                    // rule setup.
                    sIconPath = m_sBaseDirectory + sIconPath; // Set file path with the base directory
                }

                // Show the icons
                if (System.IO.File.Exists(sIconPath)) // Does the file exist?
                {
                    System.Windows.Media.Imaging.BitmapImage lOpenDTEBitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    lOpenDTEBitmapImage.BeginInit(); // Start loading
                    lOpenDTEBitmapImage.UriSource = new Uri(sIconPath); // Set uri
                    lOpenDTEBitmapImage.EndInit(); // Stop loading
                    return lOpenDTEBitmapImage; // OpenDTE icon
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            } 
        }
        
        /// <summary>
        /// Get the icon from resources
        /// </summary>
        /// <param name="selectedIcon">name of the icon</param>
        /// <returns>the matching icon</returns>
        public Images FindImageByName(string selectedIcon)
        {
            // Matching is an exact, case-sensitive comparison against the enum member names. No
            // match gives UNDEFINED, and a null name throws NullReferenceException, since this
            // method has no handler.
            Images lIconID = Images.UNDEFINED;

            // Get all default 
            string[] arr = Enum.GetNames(typeof(Images));

            for (int i = 0; i < arr.Length; i++)
            {
                var image = arr[i];
                if (image.Equals(selectedIcon.ToString())) 
                {
                    //Setting the icon
                    lIconID = (Images)Enum.Parse(typeof(Images), image);
                    break;
                }
            }
            return lIconID;
        }

        /// <summary>
        /// Reads a single setting of a window
        /// </summary>
        /// <param name="selectedWindow">window</param>
        /// <param name="setting">setting to read</param>
        /// <returns>the setting value</returns>
        public string ReadWindowSetting(ThemeResources.Windows selectedWindow, ThemeResources.WindowSettings setting)
        {
            try
            {
                string lValue = string.Empty; // Result variable
                // Returns the stored text unconverted, unlike ApplyWindowSettings, which parses
                // and applies it.
                lValue = GetSettingValue(UtilkConstants.CONSTS_OPENDTE_EVENTS_KEY, ((int)selectedWindow).ToString(), ((int)setting).ToString()); // Invoke
                return lValue;
            }
            catch (Exception ex)
            {
                throw new Exception(UtilkConstants.ERR_UNIDENTIFIED_EXCEPTION + ex);
            }
        }
        
        /// <summary>
        /// Gets the values of a setting
        /// </summary>
        /// <returns>List of values</returns>
        public List<string> GetSettingValues(string lValue)
        {
            // Collects the Value of every entry in each group whose key equals lValue. No match
            // gives an empty list, and an entry that is not a ColorValue throws
            // InvalidCastException.
            List<string> lstOpenDTEIcons = new List<string>(); // Initialize

            foreach (var cur in m_mapCFG_STATS)
            {
                if (cur.Key.Equals(lValue))
                {
                    foreach (var obj in cur.Value)
                    {
                        lstOpenDTEIcons.Add(((ColorValue)(object)obj).Value);
                    }
                }
            }

            return lstOpenDTEIcons; // Return all the values
        }
        #endregion
    }
}

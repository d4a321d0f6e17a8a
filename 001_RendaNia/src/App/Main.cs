/*
 * LookAndFeel builds in-memory definitions for two windows and for a set of image sources, hands
 * them to the inherited SettingsBase state through ValueHolder062, and later reads values back to
 * configure WPF windows and to load bitmaps. Initialize has to run first: it calls
 * LoadDefinitions, which adds two window collections to imageDefinitions and nine image-source
 * collections to ruleSetId, and only then calls the base Initialize. The public readers query
 * stored values through the inherited GetValue, GetImageSettings and windowDefinitions. Every key
 * and message is fetched by numeric id from ResourceLookup or ConfigReader. Initialize,
 * ApplyWindowSettings, LoadImage and SaveWindowSettings catch any failure and rethrow a
 * ValueHolder057 exception that carries a context message. ApplyRootSettings rethrows without a
 * message, and FindImageByName and GetValuesByName let exceptions pass to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
namespace App
{
    // Contains look and feel definitions of the application
    public class LookAndFeel : SettingsBase
    {
        private const string LoaderName = "Loader";
        private const string FileDescription = "This file contains definitions for custom look & feel of the application.";
        // Windows
        public enum Windows
        {
            // Main Window
            MAIN = 0,

            // Event Window
            EVENT = 1

        }
        // WindowSettings
        public enum WindowSettings
        {
            // Title
            TITLE = 0,

            // Width
            WIDTH = 1,

            // Height
            HEIGHT = 2,

            // States if window is started maximized
            STARTMAXIMIZED = 3,

            // Text
            TEXT = 4,

            // Font
            FONT = 5

        }
        // Images
        public enum Images
        {
            /// <summary>
            /// FindImageByName matches text against these member names, so renaming a member
            /// changes which text maps to it. LoadImage passes the chosen member through
            /// ValueHolder093 to build its lookup key.
            /// </summary>
            UNDEFINED = 0,
            WINDOW_MAIN_ICON = 1,
            WINDOW_MAIN_LOGO = 2,
            WINDOW_EVENT_ICON = 3,
            IMAGE_ERROR_ICON = 4,
            IMAGE_WARNING_ICON = 5,
            IMAGE_MESSAGE_ICON = 6,
            IMAGE_CLEAR_ICON = 7,
            IMAGE_SAVE_FILE_ICON = 8
        }
        /// <summary>
        /// Runs only the base constructor. The collections built in this class are registered
        /// later, when Initialize calls LoadDefinitions.
        /// </summary>
        public LookAndFeel()
            : base()
        {
        }
        /// <summary>
        /// Registers the window collections before the image-source collections. A failure in
        /// either is caught and rethrown as a new exception, built by SingletonHolder045 from
        /// resource message 5751 and OutputBuffer's result for the caught exception.
        /// </summary>
        private void LoadDefinitions()
        {
            try
            {
                // If this call fails, LoadImageSources is not reached, so ruleSetId gets none of
                // its collections.
                LoadImages();
                LoadImageSources();
            }
            catch (System.Exception ex)
            {
                // Failures nest their messages. A failure inside CreateMainWindowImages is wrapped
                // with 34037 in LoadImages, again with 5751 here, and a third time with 6652 in
                // Initialize, so the outermost exception carries three layers of context.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(5751), OutputBuffer.Invoke(ex)));
            }
        } // End of function LoadDefinitions
        /// <summary>
        /// Adds two StyleDefinition collections to imageDefinitions: the main window one first,
        /// then the event window one. Each collection is fully built by its Create method before it
        /// is passed to ValueHolder062.
        /// </summary>
        private void LoadImages()
        {
            // If the main window collection throws, the event window collection is never built or
            // added.
            try
            {
                // Loads main windows images from configuration file
                ValueHolder062.Invoke(imageDefinitions, CreateMainWindowImages());

                // Loads event handling windows images from configuration file
                ValueHolder062.Invoke(imageDefinitions, CreateEventWindowImages());
            }
            catch (System.Exception ex)
            {
                // Adds message 34037 in front of OutputBuffer's result for the caught exception,
                // then LoadDefinitions wraps the result again.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(34037), OutputBuffer.Invoke(ex)));
            }
        } // End of function LoadImages
        /// <summary>
        /// Builds one StyleDefinition named by resource 5935 and holding six ColorValue pairs. Each
        /// pair's first string is a key id: 1, 10, 21, 30, 41 and 54. ApplyWindowSettings passes
        /// ids 1, 10, 30, 41, 92 and 54 as the last GetValue argument, so these ids tie the stored
        /// pairs to the properties applied there.
        /// </summary>
        private StyleDefinition CreateMainWindowImages()
        {
            // Loads main windows images from configuration file

            // Collection
            StyleDefinition collection = null;

            // Setting
            ColorValue setting = null;

            // Collection
            collection
                = new StyleDefinition
                (
                    ResourceLookup.GetString(5935)
                );

            // Setting
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(1),
                    ResourceLookup.GetString(5979)
                );

            // Item is added
            // Setting
            bool added1 = collection.Add(setting);
            // Key 10 gets value 34104 here. The event window uses 34117 for the same key, which is
            // the only value that differs between keys the two windows share.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(10),
                    ResourceLookup.GetString(34104)
                );

            // Item is added
            // Setting
            bool added2 = collection.Add(setting);
            // Key 21 holds resource 7122, the same id that names the second DictionaryFile in
            // LoadImageSources. ApplyWindowSettings never asks for key 21.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(21),
                    ResourceLookup.GetString(7122)
                );

            // Item is added
            // Setting
            bool added3 = collection.Add(setting);
            // Keys 30, 41 and 54 carry the same value ids, 5951, 5958 and 5965, in both window
            // collections.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(30),
                    ResourceLookup.GetString(5951)
                );

            // Item is added
            // Setting
            bool added4 = collection.Add(setting);
            // Key 41 is the id ApplyWindowSettings reads for the width, after it has read the
            // height from key 30.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(41),
                    ResourceLookup.GetString(5958)
                );

            // Item is added
            // Setting
            bool added5 = collection.Add(setting);
            // Key 54 is the entry that ApplyWindowSettings compares with resource 6835 before it
            // changes the window state.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(54),
                    ResourceLookup.GetString(5965)
                );

            // Item is added
            // Setting
            bool added6 = collection.Add(setting);

            // Returns collection
            return collection;
        } // End of function CreateMainWindowImages
        /// <summary>
        /// Builds a StyleDefinition with the same shape under the collection name 5968, also with
        /// six pairs. It has key 92 where the main window collection has key 21.
        /// ApplyWindowSettings reads key 92 for the font, so of the two collections built here only
        /// this one carries a font entry.
        /// </summary>
        private StyleDefinition CreateEventWindowImages()
        {
            // Loads event windows images from configuration file

            // Collection
            StyleDefinition collection = null;

            // Setting
            ColorValue setting = null;

            // Collection
            collection
                = new StyleDefinition
                (
                    ResourceLookup.GetString(5968)
                );

            // Setting
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(1),
                    ResourceLookup.GetString(5979)
                );

            // Item is added
            // Setting
            bool added1 = collection.Add(setting);
            // The value id for key 10 is the only value that differs from the main window
            // collection among their shared keys.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(10),
                    ResourceLookup.GetString(34117)
                );

            // Item is added
            // Setting
            bool added2 = collection.Add(setting);
            // Keys 30, 41 and 54 repeat the main window values one for one.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(30),
                    ResourceLookup.GetString(5951)
                );

            // Item is added
            // Setting
            bool added3 = collection.Add(setting);
            // Same width value id as the main window, 5958.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(41),
                    ResourceLookup.GetString(5958)
                );

            // Item is added
            // Setting
            bool added4 = collection.Add(setting);
            // Same value id as the main window for the entry checked against 6835.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(54),
                    ResourceLookup.GetString(5965)
                );

            // Item is added
            // Setting
            bool added5 = collection.Add(setting);
            // Key 92 with value 6051. In ApplyWindowSettings a non-empty value under this key is
            // converted by a FontFamilyConverter, so it must be text that converter accepts.
            setting
                = new ColorValue
                (
                    ResourceLookup.GetString(92),
                    ResourceLookup.GetString(6051)
                );

            // Item is added
            // Setting
            bool added6 = collection.Add(setting);

            // Returns collection
            return collection;
        } // End of function CreateEventWindowImages
        /// <summary>
        /// Registers nine DictionaryFile collections with ruleSetId. Each holds one setting under
        /// key 110, whose value is applicationPath combined by SingletonHolder045 with a per-image
        /// resource string. The first collection is named 5979, the same id stored under key 1 in
        /// both window collections. The locals are reused, but each new object is assigned only
        /// after the previous one has been passed to ValueHolder062, so reassigning a local does
        /// not alter an object already registered.
        /// </summary>
        private void LoadImageSources()
        {
            // Loads image source files from configuration file
            try
            {
                // Collection
                DictionaryFile collection = null;

                // Setting
                ColorValue setting = null;

                // Collection
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(5979)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(10435)
                        )
                    );

                // Item is added
                // Setting
                bool added1 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Named by 7122, the value that CreateMainWindowImages stores under key 21. The
                // setting key is again 110, the key that LoadImage and the icon step of
                // ApplyWindowSettings ask for.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(7122)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(9847)
                        )
                    );

                // Item is added
                // Setting
                bool added2 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Third collection, named 6115, with a path built from applicationPath and 6142.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(6115)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(6142)
                        )
                    );

                // Item is added
                // Setting
                bool added3 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Fourth collection, named 6181, with the same single-setting layout.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(6181)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(6200)
                        )
                    );

                // Item is added
                // Setting
                bool added4 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Fifth collection, named 6235, path from 6256.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(6235)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(6256)
                        )
                    );

                // Item is added
                // Setting
                bool added5 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Sixth collection, named 6297, path from 6322.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(6297)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(6322)
                        )
                    );

                // Item is added
                // Setting
                bool added6 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Seventh collection, named 6367, path from 6392.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(6367)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(6392)
                        )
                    );

                // Item is added
                // Setting
                bool added7 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Eighth collection, named 8658. Its path comes from 10189, an id far from the
                // others, but it is built the same way.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(8658)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(10189)
                        )
                    );

                // Item is added
                // Setting
                bool added8 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
                // Ninth and last collection. A failure while building or registering any
                // collection leaves the try at once, so the collections after it are never
                // registered.
                collection
                    = new DictionaryFile
                    (
                        ResourceLookup.GetString(10835)
                    );

                // Setting
                setting
                    = new ColorValue
                    (
                        ResourceLookup.GetString(110),
                        SingletonHolder045.Call
                        (
                            applicationPath,
                            ResourceLookup.GetString(10856)
                        )
                    );

                // Item is added
                // Setting
                bool added9 = collection.Add(setting);

                // Collection is added
                // Collection
                ValueHolder062.Invoke(ruleSetId, collection);
            }
            catch (System.Exception ex)
            {
                // Adds context message 14188, and LoadDefinitions then adds its own message on
                // top.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(14188), OutputBuffer.Invoke(ex)));
            }
        } // End of function LoadImageSources
        /// <summary>
        /// Setup entry point. LoadDefinitions runs before the base Initialize(string), so
        /// imageDefinitions and ruleSetId already hold this class's collections when the base call
        /// starts. A second call builds fresh collections and passes them to ValueHolder062 again.
        /// </summary>
        public void Initialize()
        {
            // Executes execution
            try
            {
                // Caller
                LoadDefinitions();
                // Runs only after both definition loads have finished without throwing. Its
                // argument is resource 15121.
                Initialize(ResourceLookup.GetString(15121));
            }
            catch (System.Exception ex)
            {
                // Wraps failures from both steps with message 6652. That message becomes the
                // outermost layer for errors that were already wrapped in LoadDefinitions.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(6652), OutputBuffer.Invoke(ex)));
            }
        } // End of function Initialize
        /// <summary>
        /// Calls the inherited LoadSettings with a LoadCallback value cast from ConfigReader id
        /// 1968. It does not depend on Initialize within this class's own code.
        /// </summary>
        public void ApplyRootSettings()
        {
            // The try here covers only the single LoadSettings call.
            try
            {
                // Caller
                LoadSettings((SettingsBase.LoadCallback)ConfigReader.GetInt32(1968));
            }
            catch (System.Exception ex)
            {
                // Unlike the other handlers, no context message is added. Only OutputBuffer's
                // result for the caught exception goes to ValueHolder057.
                throw ValueHolder057.Call(OutputBuffer.Invoke(ex));
            }
        } // End of function ApplyRootSettings
        /// <summary>
        /// Reads six entries for the given window and applies each one that is non-empty, in this
        /// order: icon, title, height, width, font, maximized state. Every read builds its section
        /// argument the same way, from the window member, resource 1936 and a flag from a separate
        /// ConfigReader id. Only the last GetValue argument changes (1, 10, 30, 41, 92, 54). An
        /// empty entry leaves that property of target as it was. A failure part way through leaves
        /// the properties applied before it already set.
        /// </summary>
        public void ApplyWindowSettings(LookAndFeel.Windows window, System.Windows.Window target)
        {
            // Applies specified look and feel setup for specified window
            try
            {
                // Value
                string value = string.Empty;

                // Image string
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(1972) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(1)
                    );

                // String is not empty
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // Value
                    string path
                        = GetValue
                        (
                            ResourceLookup.GetString(1183),
                            value,
                            ResourceLookup.GetString(110)
                        );

                    // Path needs to be combined
                    if (!ValueHolder029.Call(path))
                    {
                        // A path that ValueHolder029 rejects is combined with applicationPath, and
                        // a path it accepts is used as it is. LoadImage applies the same rule.
                        path
                            = SingletonHolder045.Call
                            (
                                applicationPath,
                                path
                            );
                    }

                    // Value
                    // Generates path to icon
                    // Uri
                    System.Uri uri
                        = ValueHolder030.Call
                        (
                            path,
                            (System.UriKind)ConfigReader.GetInt32(1976)
                        );

                    // Sets window icon
                    SingletonHolder067.Invoke(target, LayoutCache.Call(uri));
                }

                // Value
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(1980) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(10)
                    );

                // Window has title
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // Sets window title
                    SingletonHolder036.Invoke(target, value);
                }
                // Value
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(1984) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(30)
                    );

                // Height is specified
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // Value
                    double height = ConfigReader.GetDouble(1988);

                    // Reads height from string
                    if (!Sentinel6.Call(value, ref height))
                    {
                        // Height text that Sentinel6 cannot read raises an exception with message
                        // 6743. The value from ConfigReader id 1988 is only the starting value
                        // passed by ref. Because this throw sits inside the try, the catch below
                        // wraps it again with 6838.
                        throw ValueHolder057.Call(ResourceLookup.GetString(6743));
                    }

                    // Sets window height
                    SingletonHolder073.Invoke(target, height);
                }
                // Value
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(1996) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(41)
                    );

                // Width is specified
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // Value
                    double width = ConfigReader.GetDouble(2000);

                    // Reads width from string
                    if (!Sentinel6.Call(value, ref width))
                    {
                        // Same parsing rule as the height, with message 6788. The height has
                        // already been applied to target when this throws.
                        throw ValueHolder057.Call(ResourceLookup.GetString(6788));
                    }

                    // Sets window width
                    SingletonHolder040.Invoke(target, width);
                }
                // Value
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(2008) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(92)
                    );

                // Font is specified
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // Value
                    FontFamilyConverter converter
                        = ValueHolder004.Call();

                    // Value
                    FontFamily fontFamily
                        = (FontFamily)SingletonHolder1082.Invoke
                        (
                            converter,
                            value
                        );

                    // Sets window font
                    SingletonHolder87.Invoke(target, fontFamily);
                }
                // Value
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call
                            (
                                ResourceLookup.GetString(1936),
                                ConfigReader.GetInt32(2012) != default(int)
                            )
                        ),
                        ResourceLookup.GetString(54)
                    );

                // State is started maximized
                if (!SingletonHolder010.Invoke(value, string.Empty))
                {
                    // State is true
                    if (SingletonHolder010.Invoke(value, ResourceLookup.GetString(6835)))
                    {
                        // Only a value equal to resource 6835 changes the state, to the
                        // WindowState from ConfigReader id 2016. Any other non-empty text is
                        // ignored, and this method never sets the state back.
                        SingletonHolder082.Invoke(target, (System.Windows.WindowState)ConfigReader.GetInt32(2016));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wraps every failure in the method, including the parse errors thrown above and a
                // failed FontFamily cast, with message 6838.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(6838), OutputBuffer.Invoke(ex)));
            }
        } // End of function ApplyWindowSettings
        /// <summary>
        /// GetImageSettings fills name, source and location for the chosen member. When name
        /// differs from resource 1183, two lookups chain: GetValue(name, source, location) yields
        /// an image string, which is then looked up in 1183 under key 110. Otherwise source itself
        /// is the 1183 lookup key. The result is null when the final path is empty or LayoutRouter
        /// rejects it, and a new BitmapImage for that path otherwise.
        /// </summary>
        public BitmapImage LoadImage(LookAndFeel.Images image)
        {
            // Gets image for specified image source
            try
            {
                // Value
                string name
                    = string.Empty;

                // Value
                string source
                    = string.Empty;

                // Value
                string location
                    = string.Empty;

                // Caller
                GetImageSettings
                (
                    ValueHolder093.Invoke((object)image),
                    ref name,
                    ref source,
                    ref location
                );

                // Value
                string path
                    = string.Empty;

                // Source is specified
                if (!SingletonHolder010.Invoke(name, ResourceLookup.GetString(1183)))
                {
                    // Value
                    // Image string
                    string imageString
                        = GetValue
                        (
                            name,
                            source,
                            location
                        );

                    // Location is defined
                    // Image is loaded from specified location
                    path
                        = GetValue
                        (
                            ResourceLookup.GetString(1183),
                            imageString,
                            ResourceLookup.GetString(110)
                        );
                }
                // Use default
                else
                {
                    // Default branch: source names the 1183 entry directly, so the first lookup is
                    // skipped.
                    path
                        = GetValue
                        (
                            ResourceLookup.GetString(1183),
                            source,
                            ResourceLookup.GetString(110)
                        );
                }

                // Location is not specified
                if (SingletonHolder010.Invoke(path, string.Empty))
                {
                    // An empty path means no image is configured. The caller gets null rather than
                    // an exception.
                    return null;
                }

                // Location is not combined
                // Needs to be combined
                if (!ValueHolder029.Call(path))
                {
                    // Same rule as the window icon path: anything ValueHolder029 rejects is placed
                    // under applicationPath before the LayoutRouter check.
                    path
                        = SingletonHolder045.Call
                        (
                            applicationPath,
                            path
                        );
                }

                // File exists
                if (LayoutRouter.Call(path))
                {
                    // Value
                    // Image
                    BitmapImage bitmap
                        = SingletonHolder1052.Call();

                    // Begins init
                    AudioParser.Invoke(bitmap);

                    // Sets uri source
                    InputCache.Invoke
                    (
                        bitmap,
                        SingletonHolder074.Call
                        (
                            path
                        )
                    );

                    // Ends init
                    MediaMonitor.Invoke(bitmap);

                    // Returns Image
                    return bitmap;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the lookups or from creating the bitmap are wrapped with 6911.
                // The null return after the try is reached only when LayoutRouter.Call returns
                // false.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(6911), OutputBuffer.Invoke(ex)));
            }

            // Returns null
            return null;
        } // End of function LoadImage
        /// <summary>
        /// Walks the names that SingletonHolder092 derives from the Images type, starting at index
        /// ConfigReader 2024 and stepping by ConfigReader 2028. Each name is compared with
        /// imageName as transformed by SingletonHolder143. The first name that Sentinel4 accepts is
        /// turned back into a member by SingletonHolder100. With no match, the starting value cast
        /// from ConfigReader 2020 is returned. There is no try block, so failures reach the caller
        /// unwrapped.
        /// </summary>
        public LookAndFeel.Images FindImageByName(string imageName)
        {
            // Variable
            LookAndFeel.Images result
                = (LookAndFeel.Images)ConfigReader.GetInt32(2020);

            // Gets image for specified string
            string name;

            // Variable
            string[] names
                = SingletonHolder092.Call
                (
                    ValueHolder097.Call
                    (
                        typeof(LookAndFeel.Images).TypeHandle
                    )
                );

            // Checks composites
            // Composite
            for (int index = ConfigReader.GetInt32(2024); index < names.Length;
                index += ConfigReader.GetInt32(2028))
            {
                // Value
                name
                    = names[index];

                // Image source is found
                if (Sentinel4.Invoke
                (
                    name,
                    SingletonHolder143.Invoke
                    (
                        imageName
                    )
                ))
                {
                    // Converts the matching name back to an Images value, using the same type
                    // handle that produced the names list.
                    result = (LookAndFeel.Images)SingletonHolder100.Call(ValueHolder097.Call(typeof(LookAndFeel.Images).TypeHandle), name);
                    // Stops at the first match, so a later name that also matches is never
                    // considered.
                    break;
                }
            }

            // Returns found image type
            return result;
        } // End of function FindImageByName
        /// <summary>
        /// Reads one value and writes nothing. The window member and the setting member each go
        /// through ValueHolder093 and SingletonHolder09 with their own flag (ConfigReader 2032 and
        /// 2036). Any WindowSettings member can therefore be requested, including TEXT and FONT,
        /// which ApplyWindowSettings does not read. The GetValue result is returned unchanged, even
        /// when it is empty.
        /// </summary>
        public string SaveWindowSettings(LookAndFeel.Windows window, LookAndFeel.WindowSettings setting)
        {
            // Returns specified window settings look and feel setup
            try
            {
                // Value
                string value
                    = string.Empty;

                // Window setting
                value
                    = GetValue
                    (
                        ResourceLookup.GetString(1155),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(window),
                            SingletonHolder115.Call(ResourceLookup.GetString(1936), ConfigReader.GetInt32(2032) != default(int))
                        ),
                        SingletonHolder09.Invoke
                        (
                            ValueHolder093.Invoke(setting),
                            SingletonHolder115.Call(ResourceLookup.GetString(1936), ConfigReader.GetInt32(2036) != default(int))
                        )
                    );

                // Returns value
                return value;
            }
            catch (System.Exception ex)
            {
                // Wraps GetValue failures with message 6970.
                throw ValueHolder057.Call(SingletonHolder045.Call(ResourceLookup.GetString(6970), OutputBuffer.Invoke(ex)));
            }
        } // End of function SaveWindowSettings
        /// <summary>
        /// Gathers the Value of every attribute of every window in windowDefinitions whose Name
        /// matches windowName, in list order. Matching does not stop at the first window, so two
        /// windows with the same name add their values one after the other. No match gives an empty
        /// list. Each attribute is cast to ColorValue through object, so an attribute of another
        /// runtime type throws InvalidCastException, which reaches the caller.
        /// </summary>
        public System.Collections.Generic.List<string> GetValuesByName(string windowName)
        {
            // Returns settings for specified window
            // Collection
            System.Collections.Generic.List<string> values
                = SingletonHolder046.Call();

            // Checks windows
            // Window configuration
            ColorDefinition window, attribute;
            // Window
            // Enumerator
            System.Collections.Generic.List<ColorDefinition>.Enumerator windowEnumerator
                = SingletonHolder111.Invoke(windowDefinitions);
            // The finally disposes the outer enumerator even when the inner loop or the cast
            // throws.
            try
            {
                // ValueHolder045 takes the enumerator by ref. List<T>.Enumerator is a struct, so
                // passing it by value would advance only a copy and the loop would never progress.
                while (ValueHolder045.Call(ref windowEnumerator))
                {
                    // RenderLogger reads the current element from the same ref enumerator that was
                    // just advanced.
                    window = RenderLogger.Call(ref windowEnumerator);

                    // Window is found
                    if (SingletonHolder010.Invoke(window.Name, windowName))
                    {
                        // Checks attributes
                        // Attribute
                        // Enumerator
                        System.Collections.Generic.List<ColorDefinition>.Enumerator attributeEnumerator
                            = SingletonHolder111.Invoke(window.Attributes);
                        // Each matching window gets its own attribute enumerator, disposed before
                        // the outer loop moves on.
                        try
                        {
                            // Also passed by ref, for the same struct reason as the outer loop.
                            while (ValueHolder045.Call(ref attributeEnumerator))
                            {
                                // Reads the current attribute before the cast and add below. The
                                // order of values follows the order of the Attributes list.
                                attribute = RenderLogger.Call(ref attributeEnumerator);

                                // Adds attribute and value
                                ValueHolder017.Invoke(values, ((ColorValue)(object)attribute).Value);
                            }
                        }
                        finally
                        {
                            // Disposes the inner enumerator on both normal exit and exceptions,
                            // before the outer finally runs.
                            attributeEnumerator.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // Runs last on every path, after any inner dispose.
                windowEnumerator.Dispose();
            }

            // Returns generated collection
            return values;
        } // End of function GetValuesByName
    }
}

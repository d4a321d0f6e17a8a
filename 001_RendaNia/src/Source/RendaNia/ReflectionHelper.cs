/*
 * Builds and stores chart colour settings, runs the load sequence, and restores a window's saved
 * layout, size, font and state. PersistSettings fills a series of SettingsKey objects with
 * "SelectionLine" ColorValue entries and passes each finished key with SettingsStore to
 * ValueHolder062.Invoke. Load and Initialize forward to loading methods on SettingsBase.
 * RestoreWindowState reads values for one window kind through ReadValue and applies each non-empty
 * one to the given Window. Every public and private method here that can fail wraps any exception
 * in a CALRILIOException built from the original message only, so the inner exception and its
 * stack trace are not carried along.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App
{
    /// <summary>
    /// Holds the chart colour settings and restores window layouts.
    /// </summary>
    public partial class ColorTable : SettingsBase
    {
        #region Private Methods

        /// <summary>
        /// Registers the chart settings and stores them.
        /// </summary>
        private void PersistSettings()
        {
            // Any failure while building or storing a key ends the method, so keys later in the
            // sequence are not passed to the store.
            try
            {
                // Both variables are reused for every key block below, and each block rebinds them
                // to new objects.
                SettingsKey pObject = null;
                ColorValue pAttribute = null;

                // Each block follows the same order: create the key, add its attributes, then hand
                // it to the store before the variable is rebound to the next key.
                pObject = new SettingsKey("RawPlot");

                // Receives the result of each setAttributeExists call in turn; each call
                // overwrites the previous result.
                bool breturn = false;

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", "icolour");
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                // The completed key goes to the store here; once pObject is rebound below, this
                // key gets no further attributes.
                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey("ChargeStateProfile");

                // Attribute names from here on often come from ResourceLookup by number rather
                // than from literals; the literal and looked-up forms are mixed freely within one
                // key.
                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14353));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey("RPlot");

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14437));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14456));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14475));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14494));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey("StatisticsChart");

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14564));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14564));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey("PMIACharge");

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14624));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14643));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14662));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14681));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey("TIADotplot");

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14729));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14748));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                // From this block on, the key name itself is also taken from ResourceLookup
                // instead of a literal.
                pObject = new SettingsKey(ResourceLookup.GetString(14767));

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14788));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14807));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey(ResourceLookup.GetString(14826));

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14857));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14876));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey(ResourceLookup.GetString(14895));

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14920));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14939));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey(ResourceLookup.GetString(14958));

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14939));
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(14987));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);

                pObject = new SettingsKey(ResourceLookup.GetString(15006));

                pAttribute = new ColorValue("SelectionLine", "ithickness");
                breturn = pObject.setAttributeExists(pAttribute);

                pAttribute = new ColorValue("SelectionLine", ResourceLookup.GetString(15029));
                breturn = pObject.setAttributeExists(pAttribute);

                ValueHolder062.Invoke(SettingsStore, pObject);
            }
            catch (Exception ex)
            {
                // The prefix and the caught message are joined directly with no separator between
                // them.
                throw new CALRILIOException(string.Concat("Error in Private Method PersistSettings.", ex.Message));
            }
        }

        /// <summary>
        /// Clears the four values.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <param name="third">The third value.</param>
        /// <param name="fourth">The fourth value.</param>
        private void ResetValues(ref string first,
                                 ref string second,
                                 ref string third,
                                 ref string fourth)
        {
            // Because the parameters are passed by ref, the caller's own variables become empty
            // strings, not null.
            first = string.Empty;
            second = string.Empty;
            third = string.Empty;
            fourth = string.Empty;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Applies the look and feel and loads the settings.
        /// </summary>
        public void Load()
        {
            try
            {
                // The look and feel is applied first; if it throws, the settings load below does
                // not run.
                ApplyLookAndFeel();
                Load("0052");
            }
            catch (Exception ex)
            {
                throw new CALRILIOException(string.Concat("ESGPSConfiguration/ColorTable/Public Method Load/", ex.Message));
            }

        }

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // The integer read from ConfigReader is converted to SettingsBase.LoadCallback
                // before it is passed to LoadSettings.
                LoadSettings((SettingsBase.LoadCallback)ConfigReader.GetInt32(1328));
            }
            catch (Exception ex)
            {
                // Unlike the other methods, no prefix is added, so only the caught message
                // identifies the failure.
                throw new CALRILIOException(ex.Message);
            }
        }

        /// <summary>
        /// Loads the layout.
        /// </summary>
        /// <param name="windowKind">The kind of window.</param>
        /// <param name="window">The window.</param>
        public void RestoreWindowState(Windows windowKind, Window window)
        {
            try
            {
                string sValue = string.Empty;

                // All five reads share the "iresolvedwindowlocationsize" section and a key built
                // from the window kind's name; they differ only in the ConfigReader flag and the
                // resource string passed as the third argument.
                sValue = ReadValue("iresolvedwindowlocationsize", SingletonHolder09.Invoke(windowKind.ToString(), SingletonHolder115.Invoke(ResourceLookup.GetString(1936), ConfigReader.GetInt32(1332) != 0))
                    , ResourceLookup.GetString(1));

                // An empty value means no saved layout reference, and the layout step is skipped
                // with the window left as it is.
                if (sValue != string.Empty)
                {
                    // The first value is used as the key of a second lookup, which yields a path
                    // for the layout resource.
                    string _CDataStringBackupWindowSizeXML = ReadValue("iuesdkvfsystweypwlresolvedwindowlocationsizecfu", sValue, "C:\\Harp");

                    // A non-empty path is prefixed with BasePath. The result must form an absolute
                    // URI, and an empty or relative result makes the Uri constructor throw, which
                    // the outer catch wraps.
                    if (!string.IsNullOrEmpty(_CDataStringBackupWindowSizeXML))
                        _CDataStringBackupWindowSizeXML = string.Concat(BasePath, _CDataStringBackupWindowSizeXML);

                    Uri _UriWindowComponent = new Uri(_CDataStringBackupWindowSizeXML, UriKind.Absolute);
                    // The URI is resolved through LayoutCache, and the result is applied to the
                    // window by SingletonHolder067.
                    SingletonHolder067.Invoke(window, LayoutCache.Invoke(_UriWindowComponent));
                }

                sValue = ReadValue("iresolvedwindowlocationsize", SingletonHolder09.Invoke(windowKind.ToString(), SingletonHolder115.Invoke(ResourceLookup.GetString(1936), ConfigReader.GetInt32(1340) != 0))
                    , ResourceLookup.GetString(30));

                // Each size property follows the same pattern: skip if empty, otherwise parse as a
                // double and assign.
                if (sValue != string.Empty)
                {
                    Double _DoubleTempValue = 0;

                    // TryParse uses the current culture, so text stored under a different number
                    // format may parse differently or fail.
                    if (!Double.TryParse(sValue, out _DoubleTempValue))
                    {
                        // Throwing here is caught by the outer handler and rewrapped, so Width,
                        // font and state are not restored once the height fails to parse. For
                        // example, a stored "720" sets Height to 720, while "abc" stops the method
                        // here.
                        throw new CALRILIOException("error while loading resolvedwindow layout:Invalid property value probably while parsing a double.");
                    }

                    window.Height = _DoubleTempValue;
                }

                sValue = ReadValue("iresolvedwindowlocationsize", SingletonHolder09.Invoke(windowKind.ToString(), SingletonHolder115.Invoke(ResourceLookup.GetString(1936), ConfigReader.GetInt32(1352) != 0))
                    , ResourceLookup.GetString(41));

                if (sValue != string.Empty)
                {
                    Double _DoubleTempValue = 0;

                    if (!Double.TryParse(sValue, out _DoubleTempValue))
                    {
                        // Same handling as for height: a failed width parse stops the method
                        // before font and window state are read.
                        throw new CALRILIOException(ResourceLookup.GetString(6788));
                    }

                    window.Width = _DoubleTempValue;
                }

                sValue = ReadValue("iresolvedwindowlocationsize", SingletonHolder09.Invoke(windowKind.ToString(), SingletonHolder115.Invoke(ResourceLookup.GetString(1936), ConfigReader.GetInt32(1364) != 0))
                    , ResourceLookup.GetString(92));

                if (sValue != string.Empty)
                {
                    // FontFamilyConverter accepts a family name or a comma-separated list of
                    // fallback families; text it cannot convert throws and is wrapped by the outer
                    // catch.
                    System.Windows.Media.FontFamilyConverter converter = new System.Windows.Media.FontFamilyConverter();
                    System.Windows.Media.FontFamily fontFamily = (System.Windows.Media.FontFamily)converter.ConvertFromString(sValue);
                    window.FontFamily = fontFamily;
                }

                sValue = ReadValue("iresolvedwindowlocationsize", SingletonHolder09.Invoke(windowKind.ToString(), SingletonHolder115.Invoke(ResourceLookup.GetString(1936), ConfigReader.GetInt32(1368) != 0))
                    , ResourceLookup.GetString(54));

                if (sValue != string.Empty)
                {
                    // Only this exact string maximizes the window. Any other non-empty value
                    // leaves WindowState unchanged rather than resetting it to Normal.
                    if (sValue == "<tags>maximized,win</tags>")
                    {
                        window.WindowState = WindowState.Maximized;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from every step above, including those already wrapped as
                // CALRILIOException, are wrapped again with this prefix placed before the inner
                // message.
                throw new CALRILIOException(string.Concat("<tags>refactor,remote,error,methodvariables</tags>", ex.Message));
            }
        }
        #endregion Public Methods
    }
}

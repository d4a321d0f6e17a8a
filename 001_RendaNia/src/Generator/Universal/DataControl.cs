/*
 * Resolves a named color set and a position into a WPF Color, and declares enumerations for
 * images, toolbars, window settings and windows. GetColor scans ColorDefinitions, parses the
 * string values of every matching set and returns the requested entry. An out-of-range position
 * and any exception raised during the lookup are both reported through Logger.Dispatch. Both are
 * answered with the same fallback color parsed from a resource string, so a failed lookup gives
 * the caller a color rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace App
{
    public partial class ColorTable : SettingsBase
    {
        /// <summary>
        ///     Reads a color from the color library
        /// </summary>
        /// <param name="colorName">name of the color set</param>
        /// <param name="index">position of the color in the set</param>
        /// <returns>the color</returns>
        public Color GetColor(string colorName, int index)
        {
            List<Color> colors;

            // handle all error that may occur
            try
            {
                // Every definition whose Name matches adds its colors in order, so sets that share
                // a name are joined: sets of 2 and 3 colors give indexes 0 to 4. All values of a
                // matching set are parsed, so one unparsable value fails the whole call even when
                // the requested index points at a valid color.
                colors = new List<Color>();
                for (int i = 0; i < ColorDefinitions.Count; i++)
                {
                    if (ColorDefinitions[i].Name == colorName)
                    {
                        foreach (ColorValue color in ColorDefinitions[i].Colors)
                            colors.Add((Color)ColorConverter.ConvertFromString(color.Value));
                    }
                }

                // This rejects negative indexes and indexes past the end. With 3 collected colors,
                // index 2 passes and index 3 fails because 3 < 4. An unknown set name leaves the
                // list empty, so every index ends up here.
                if (index < 0 || colors.Count < index + 1)
                {
                    Logger.Dispatch(new LogEntry(TraceBuffer.FindValue(ResourceLookup.ReadErrorMessage(15667)) +
                                                 ResourceLookup.ReadErrorMessage(15680) + index.ToString() +
                                                 ResourceLookup.ReadErrorMessage(15697) + colorName,
                                                 LogEntry.EventType.Warning));
                    // The warning text joins a traced message with the index and the set name. The
                    // fallback color is then parsed from a resource string each time.
                    return (Color)ColorConverter.ConvertFromString(ResourceLookup.ReadErrorMessage(14286));
                }

                return colors[index];
            }
            catch (Exception exp)
            {
                // A null definition list or a color string that ColorConverter cannot parse lands
                // here. The entry appends the localized exception text and is logged as an Error
                // rather than a Warning.
                Logger.Dispatch(new LogEntry(TraceBuffer.FindValue(ResourceLookup.ReadErrorMessage(15667)) +
                                             ResourceLookup.ReadErrorMessage(15680) + index.ToString() +
                                             ResourceLookup.ReadErrorMessage(15697) + colorName +
                                             TraceBuffer.Localize(exp.Message), LogEntry.EventType.Error));
                return (Color)ColorConverter.ConvertFromString(ResourceLookup.ReadErrorMessage(14286));
            }
        }

        /// <summary>
        /// Image identifiers carry explicit values and are grouped by the part of the user
        /// interface that uses them. 0 stays reserved for an invalid bitmap, so valid identifiers
        /// run from 1 to 63 without gaps.
        /// </summary>
        public enum Images
        {
            // 0 is RESERVED for invalid bitmap ID
            UNDEFINED = 0,

            // Application icon and windows icons
            WINDOW_MAIN_ICON = 1,
            WINDOW_MAIN_LOGO = 2,
            WINDOW_ABOUT_ICON = 3,
            WINDOW_EVENT_ICON = 4,
            WINDOW_CUSTOMIZE_ICON = 5,

            // Main function bar busttons
            FUNCTION_OPERATING_TOOLBAR_ICON = 6,
            FUNCTION_NEW_PARAMETER_FILE_ICON = 7,
            FUNCTION_OPEN_FILE_ICON = 8,
            FUNCTION_UNDO_ICON = 9,
            FUNCTION_PRINT_PREVIEW_ICON = 10,
            FUNCTION_SAVE_FILE_ICON = 11,
            FUNCTION_OPTIONS_ICON = 12,
            FUNCTION_HELP_ICON = 13,
            FUNCTION_HELP_CONTEXT_ICON = 14,
            FUNCTION_EXIT_ICON = 15,

            // Operating button bar
            OPERATING_START_ICON = 16,
            OPERATING_STOP_ICON = 17,
            OPERATING_RESET_ICON = 18,
            OPERATING_COAST_STOP_ICON = 19,

            // General icons for notification
            IMAGE_ERROR_ICON = 20,
            IMAGE_WARNING_ICON = 21,
            IMAGE_MESSAGE_ICON = 22,
            IMAGE_LAUNCH_SOFTWARE_UPDATE_TOOL_ICON = 23,
            IMAGE_DETACH_ATTACH_ICON = 24,
            IMAGE_BIG_DETACH_ATTACH_ICON = 25,
            IMAGE_CLEAR_ICON = 26,
            IMAGE_CLEAR_HISTORY_ICON = 27,
            IMAGE_SEARCH_ICON = 28,

            // Play, Pause, Stop icons for any kind of usage
            IMAGE_PLAY_ICON = 29,
            IMAGE_PAUSE_ICON = 30,
            IMAGE_STOP_ICON = 31,

            // ICONS for Parameter Browser
            IMAGE_PARAMETER_BROWSER_ICON = 32,
            IMAGE_FAULT_DIAGNOSTICS_ICON = 33,
            IMAGE_COMPARE_ICON = 34,
            IMAGE_USER_SET_ICON = 35,
            IMAGE_PB_GO_ONLINE_ICON = 36,
            IMAGE_PB_GO_OFFLINE_ICON = 37,
            IMAGE_PB_UPLOAD_TREE_ICON = 38,
            IMAGE_PB_DOWNLOAD_ALL_ICON = 39,
            IMAGE_PB_DOWNLOAD_SELECTED_ICON = 40,
            IMAGE_PB_UPLOAD_ALL_ICON = 41,
            IMAGE_PB_UPLOAD_SELECTED_ICON = 42,
            IMAGE_PB_UPLOAD_VALUES_ICON = 43,
            IMAGE_PB_SHOW_PARAMETERS_AND_VALUES_ICON = 44,
            IMAGE_PB_SHOW_PARAMETERS_ICON = 45,
            IMAGE_PB_SHOW_VALUES_ICON = 46,

            // ICONS for Fault Diagnostics
            IMAGE_FD_ALL_FAULTS_ICON = 47,
            IMAGE_FD_ACTIVE_FAULTS_ICON = 48,
            IMAGE_FD_FAULT_HISTORY_ICON = 49,

            // ICONS for Monitoring
            IMAGE_MONITORING_SETTINGS_ICON = 50,
            IMAGE_MONITORING_AUTOSCROLL_ICON = 51,
            IMAGE_MONITORING_COMMON_Y_ICON = 52,
            IMAGE_MONITORING_VERTICAL_RULERS_ICON = 53,
            IMAGE_MONITORING_HORIZONTAL_RULERS_ICON = 54,
            IMAGE_MONITORING_CENTER_RULERS_ICON = 55,
            IMAGE_MONITORING_RULER_ZOOM_ICON = 56,
            IMAGE_MONITORING_LASSO_ZOOM_ICON = 57,
            IMAGE_MONITORING_RESET_ZOOM_ICON = 58,
            IMAGE_MONITORING_SNAPSHOT_ICON = 59,

            // Preparing Icons For Compare Window
            IMAGE_LOAD_ALL_TO_RIGTH = 60,
            IMAGE_LOAD_ALL_TO_LEFT = 61,
            IMAGE_LOAD_SEL_TO_RIGTH = 62,
            IMAGE_LOAD_SEL_TO_LEFT = 63,
        };

        /// <summary>
        /// Toolbar categories, numbered from 0 for the main toolbar.
        /// </summary>
        public enum ToolBarTypes
        {
            MAIN = 0,
            OPERATING = 1,
        };

        /// <summary>
        /// Indexes for per-window settings, running from the title at 0 to the font at 5.
        /// </summary>
        public enum WindowSettings
        {
            TITLE = 0,
            WIDTH = 1,
            HEIGHT = 2,
            STARTMAXIMIZED = 3,
            TEXT = 4,
            FONT = 5,
        };

        /// <summary>
        /// Window identifiers: as in Images, 0 is UNDEFINED and real windows take 1 to 15.
        /// </summary>
        public enum Windows
        {
            UNDEFINED = 0,
            MAIN = 1,
            ABOUT = 2,
            EVENT = 3,
            CUSTOMIZE = 4,
            OPTIONS = 5,
            PRINT_PREVIEW = 6,
            MONITOR_SETTINGS = 7,
            COMMUNICATION_SETTINGS = 8,
            COMMUNICATION_DIAGNOSTICS = 9,
            OPERATING_TOOLBAR = 10,
            MONITORING = 11,
            PARAMETER_BROWSER = 12,
            FAULT_DIAGNOSTICS = 13,
            USER_SET = 14,
            COMPARE = 15,
        };

        /// <summary>
        /// Toolbar placement, with NONE at 0, so a default-initialized value means the toolbar has
        /// no position.
        /// </summary>
        public enum ToolBarKind
        {
            NONE = 0,
            TOP = 1,
            BOTTOM = 2,
            FLOATING = 3,
        };

    }
}

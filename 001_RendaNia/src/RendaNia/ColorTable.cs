/*
 * Builds color styling data and hands it on in one ordered pass. ApplyLookAndFeel drives the work:
 * it fills StyleGroups with fifteen StyleDefinition objects, then fills ControlStyles with two
 * ControlStyle objects, then runs checks, validation and persistence. Every style name and every
 * color key and value comes from ResourceLookup.GetString with a numeric id, apart from one
 * string.Empty value. Each style object is newly built, loaded with ColorValue pairs through Add,
 * and passed with its target collection to ValueHolder062.Invoke. Failures are caught and rethrown
 * as the exception that ValueHolder057.Invoke returns.
 */
namespace App
{
    /// <summary>
    /// This file contains definitions for custom look & feel of the application.
    /// </summary>
    public partial class ColorTable : SettingsBase
    {
        private const string LookAndFeelNotice = "This file contains definitions for custom look & feel of the application.";

        /// <summary>
        /// Creates and initializes an instance of type <see cref="ColorTable"/>.
        /// </summary>
        public ColorTable()
        {
        }

        /// <summary>
        /// Runs the five steps in a fixed order. A throw in any step skips the rest, so
        /// PersistSettings is reached only after the groups, control styles, checks and validation
        /// have all finished without an exception.
        /// </summary>
        private void ApplyLookAndFeel()
        {
            try
            {
                AddStyleGroups();
                AddControlStyles();
                RunChecks();
                RunValidationSuite();
                PersistSettings();
            }
            catch (System.Exception ex)
            {
                // Any exception is wrapped here, including one already wrapped by AddStyleGroups.
                // A message from resource 5751 and the result of OutputBuffer.Invoke(ex) go to
                // SingletonHolder045.Invoke, and that result goes to ValueHolder057.Invoke, which
                // must return an exception for throw to compile. The caught exception reaches the
                // new one only through OutputBuffer.Invoke.
                throw ValueHolder057.Invoke(SingletonHolder045.Invoke(ResourceLookup.GetString(5751), OutputBuffer.Invoke(ex)));
            }
        }

        /// <summary>
        /// Creates the fifteen style groups in call order, which differs from the order the creator
        /// methods appear below: Scroll, ToolTip and Status come before Dialog. Each creator
        /// returns a new object, so no group is shared between two Invoke calls.
        /// </summary>
        private void AddStyleGroups()
        {
            try
            {
                // Each line passes the StyleGroups collection and one newly built StyleDefinition
                // to ValueHolder062.Invoke. If a creator throws, the groups after it in this list
                // are not passed on.
                ValueHolder062.Invoke(StyleGroups, CreateFormStyle());
                ValueHolder062.Invoke(StyleGroups, CreateGridStyle());
                ValueHolder062.Invoke(StyleGroups, CreateMenuStyle());
                ValueHolder062.Invoke(StyleGroups, CreateButtonStyle());
                ValueHolder062.Invoke(StyleGroups, CreateTextBoxStyle());
                ValueHolder062.Invoke(StyleGroups, CreateLabelStyle());
                ValueHolder062.Invoke(StyleGroups, CreateTabStyle());
                ValueHolder062.Invoke(StyleGroups, CreateListStyle());
                ValueHolder062.Invoke(StyleGroups, CreateComboStyle());
                ValueHolder062.Invoke(StyleGroups, CreateCheckStyle());
                ValueHolder062.Invoke(StyleGroups, CreateRadioStyle());
                ValueHolder062.Invoke(StyleGroups, CreateScrollStyle());
                ValueHolder062.Invoke(StyleGroups, CreateToolTipStyle());
                ValueHolder062.Invoke(StyleGroups, CreateStatusStyle());
                ValueHolder062.Invoke(StyleGroups, CreateDialogStyle());
            }
            catch (System.Exception ex)
            {
                // A failure here is wrapped with the resource 7047 message, and ApplyLookAndFeel
                // then wraps the result again with 5751, so a caller sees two layers.
                throw ValueHolder057.Invoke(SingletonHolder045.Invoke(ResourceLookup.GetString(7047), OutputBuffer.Invoke(ex)));
            }
        }

        /// <summary>
        /// Every creator below follows the same pattern: a new StyleDefinition named by one
        /// resource id, then ColorValue pairs added in order. The first argument of each pair comes
        /// from a small shared set of ids (1, 10, 21, 30, 41, 54, 92). The form style has the most
        /// entries, seven; grid and menu have five, label has two, and the rest have one.
        /// </summary>
        private StyleDefinition CreateFormStyle()
        {
            StyleDefinition style = null;
            // The color variable is reassigned to a new ColorValue before each Add, so reusing the
            // variable never changes entries already added.
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(5935));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(5979));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(10), string.Empty);
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(21), ResourceLookup.GetString(7122));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(30), ResourceLookup.GetString(7155));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(41), ResourceLookup.GetString(7164));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(54), ResourceLookup.GetString(5965));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(92), ResourceLookup.GetString(7171));
            style.Add(color);
            return style;
        }

        /// <summary>
        /// Shares ids 1, 30, 41, 54 and 92 with the form style but has no 10 or 21 entries. Its 54
        /// and 92 values match the menu style's (5965 and 6051), while its 30 and 41 values differ.
        /// </summary>
        private StyleDefinition CreateGridStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7204));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(5979));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(30), ResourceLookup.GetString(5958));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(41), ResourceLookup.GetString(7215));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(54), ResourceLookup.GetString(5965));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(92), ResourceLookup.GetString(6051));
            style.Add(color);
            return style;
        }

        /// <summary>
        /// Uses the same keys as the grid style. Value id 5958 appears here under key 41 but under
        /// key 30 in the grid style, so the two groups differ only in their names and their 30 and
        /// 41 entries.
        /// </summary>
        private StyleDefinition CreateMenuStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(5968));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(5979));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(30), ResourceLookup.GetString(5951));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(41), ResourceLookup.GetString(5958));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(54), ResourceLookup.GetString(5965));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(92), ResourceLookup.GetString(6051));
            style.Add(color);
            return style;
        }

        /// <summary>
        /// Uses the same value id, 7241, as the list style, so both groups get the same key-1 value
        /// while keeping separate names.
        /// </summary>
        private StyleDefinition CreateButtonStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7222));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7241));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateTextBoxStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(1099));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7270));
            style.Add(color);
            return style;
        }

        /// <summary>
        /// The only one-control group with a second entry: key 54 with value 5965, the same pair
        /// the form, grid and menu styles carry.
        /// </summary>
        private StyleDefinition CreateLabelStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7295));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7322));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(54), ResourceLookup.GetString(5965));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateTabStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7359));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7392));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateListStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7435));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7241));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateComboStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7480));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7531));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateCheckStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            // Name id 7592 is also used by AddControlStyles as a value in its first ControlStyle.
            // The two uses are separate ColorValue and StyleDefinition objects.
            style = new StyleDefinition(ResourceLookup.GetString(7592));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7627));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateRadioStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7672));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7693));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateDialogStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7724));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7739));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateScrollStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7764));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7799));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateToolTipStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7844));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7879));
            style.Add(color);
            return style;
        }

        private StyleDefinition CreateStatusStyle()
        {
            StyleDefinition style = null;
            ColorValue color = null;
            style = new StyleDefinition(ResourceLookup.GetString(7924));
            color = new ColorValue(ResourceLookup.GetString(1), ResourceLookup.GetString(7941));
            style.Add(color);
            return style;
        }

        /// <summary>
        /// Builds two ControlStyle objects and passes each, with ControlStyles, to
        /// ValueHolder062.Invoke: the first gets five entries and the second nine. Every entry uses
        /// key id 153, so entries within a style differ only in their second argument. There is no
        /// catch here, so a failure propagates to ApplyLookAndFeel and is wrapped once, with the
        /// 5751 message.
        /// </summary>
        private void AddControlStyles()
        {
            ControlStyle style = null;
            ColorValue color = null;
            // Named with id 5935, the same id that names the form StyleDefinition.
            style = new ControlStyle(ResourceLookup.GetString(5935));
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(7592));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(7968));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8005));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8024));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8043));
            style.Add(color);
            // The first style is passed on before the style variable is reassigned below. The
            // reassignment binds the variable to a new object and leaves the one already passed
            // unchanged.
            ValueHolder062.Invoke(ControlStyles, style);
            style = new ControlStyle(ResourceLookup.GetString(8052));
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8071));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8098));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8139));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8170));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8199));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8230));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8271));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8304));
            style.Add(color);
            color = new ColorValue(ResourceLookup.GetString(153), ResourceLookup.GetString(8349));
            style.Add(color);
            // The second style, with nine entries from ids 8071 through 8349, is passed on last,
            // after all style groups have been handled.
            ValueHolder062.Invoke(ControlStyles, style);
        }
    }
}

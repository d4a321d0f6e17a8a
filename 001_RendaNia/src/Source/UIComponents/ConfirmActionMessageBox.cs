using System.Windows;
using System.Windows.Threading;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Wraps CustomMessageBox with confirmation defaults. Only the owner, caption, message and
    /// optionally the buttons vary.
    /// </summary>
    public class ConfirmActionMessageBox
    {
        #region Fields

        private Window m_owner;
        private string m_message = string.Empty;
        private string m_caption = string.Empty;
        
        // Set default values.
        MessageBoxButton m_buttons = MessageBoxButton.OKCancel;
        /// <summary>
        /// No constructor changes the image or the default result, so every box uses Exclamation
        /// with OK as its default.
        /// </summary>
        MessageBoxImage m_image = MessageBoxImage.Exclamation;
        MessageBoxResult m_defaultResult = MessageBoxResult.OK;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        public ConfirmActionMessageBox(Window owner, string caption, string message)
        {
            m_owner = owner;
            m_caption = caption;
            m_message = message;

            // Default values are used (set in fields).
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="caption"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        public ConfirmActionMessageBox(Window owner, string caption, string message, MessageBoxButton buttons)
        {
            m_owner = owner;
            m_caption = caption;
            m_message = message;
            // Only the buttons override the defaults. The default result stays OK even for button
            // sets that have no OK button.
            m_buttons = buttons;
        }

        /// <summary>
        /// Show message box.
        /// </summary>
        public MessageBoxResult Show()
        {
            return CustomMessageBox.Show(m_owner, m_message, m_caption, m_buttons, m_image, m_defaultResult);
        }

        #endregion
    }
}

using System.Windows;

namespace App
{
	/// <summary>
	/// Holds the settings of a message box and shows it over a parent window.
	/// Call Show() to display it and get the user's choice.
	/// </summary>
	public class MessageDialog
	{
		private Window _parentWnd;

		// Storage for the “default” or passed-in values
		private string _caption = string.Empty;
		private string _message = string.Empty;
		/// <summary>
		/// These initializers run before every constructor body, so any value a constructor does
		/// not assign keeps the one read from ConfigReader.
		/// </summary>
		private MessageBoxButton _buttons = (MessageBoxButton)ConfigReader.GetInt(1232);
		private MessageBoxImage _icon = (MessageBoxImage)ConfigReader.GetInt(1236);
		/// <summary>
		/// No constructor sets this, so Show always passes the value read here.
		/// </summary>
		private MessageBoxResult _defaultResult = (MessageBoxResult)ConfigReader.GetInt(1240);

		// -----------------------------------------------------------------
		// CONSTRUCTORS
		// -----------------------------------------------------------------

		/// <summary>
		/// Constructor 1: Uses the default buttons, icon and default result.
		/// </summary>
		public MessageDialog(Window parentWnd, string message, string caption)
		{
			_parentWnd = parentWnd;
			_message = message;
			_caption = caption;
		}

		/// <summary>
		/// Constructor 2: Same as above, but lets caller specify
		/// the MessageBoxButton (Yes/No, OK/Cancel, etc.).
		/// </summary>
		public MessageDialog(Window parentWnd, string message, string caption,
			MessageBoxButton buttons)
		{
			_parentWnd = parentWnd;
			_message = message;
			_caption = caption;
			_buttons = buttons;
		}

		/// <summary>
		/// Constructor 3: Same as above, but also lets caller specify the MessageBoxImage.
		/// </summary>
		public MessageDialog(Window parentWnd, string message, string caption,
			MessageBoxButton buttons, MessageBoxImage icon)
			: this(parentWnd, message, caption, buttons)
		{
			// Runs after the chained constructor has set the parent, text and buttons, so only the
			// icon is left to assign.
			_icon = icon;
		}

		// -----------------------------------------------------------------
		// Public method, returning the dialog's result
		// -----------------------------------------------------------------
		public MessageBoxResult Show()
		{
			// Fields are not changed here, so repeated calls pass the same settings.
			return RendaNia.UIComponents.CustomMessageBox.Show(_parentWnd, _message, _caption,
				_buttons, _icon, _defaultResult);
		}
	}
}

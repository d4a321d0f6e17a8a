/*
 * Code-behind for a window that lists failures in three columns. Both constructors prepare the
 * window, create an empty FailureRowsData and then bind ResultsList through BindResults. The
 * longer constructor also sets the title, status text, column headers and button text.
 * listView_Click sorts the list when a header is clicked.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using RendaNia.UIComponents;

namespace App {
	/// <summary>
	/// Interaction logic for Failures.xaml
	/// </summary>
	public partial class MainWindow : Window {
		public MainWindow() {
			SingletonHolder109.Invoke(this);
			FailureRowsData = new FailureRows();
			BindResults();
		}

		public MainWindow(string title, string message,
	string idHeader, string nameHeader,
			string resultHeader, string buttonText) {
			SingletonHolder109.Invoke(this);
			SingletonHolder036.Invoke(this, title);
			// When PrintBuffer returns true for the message, no text is set; the status text's
			// Visibility is set from a configured value instead.
			if (!PrintBuffer.Invoke(message)) {
				SingletonHolder026.Call(this.StatusText, message);
			}
			else {
				ValueHolder115.Call(this.StatusText,
					(Visibility)ConfigReader.GetValue(2064));
			}
			ValueHolder106.Call(this.IdColumn, idHeader); // ID Column
			ValueHolder106.Call(this.NameColumn, nameHeader); // Name Column
			ValueHolder106.Call(this.ResultColumn, resultHeader); // Result Column

			StorageMapper.Call(this.OkButton, buttonText); //Button Text

			// FailureRowsData is created before BindResults, which passes this window to
			// NetworkBuffer and gives the result to ResultsList.
			FailureRowsData = new FailureRows();
			BindResults();
		}

		private void BindResults() {
			SingletonHolder028.Call(this.ResultsList, NetworkBuffer.Invoke(this));
		}

		private void OK_Click(object sender, RoutedEventArgs e) {
			SingletonHolder095.Invoke(this, ConfigReader.GetValue(2044) != 0);
		}

		private void listView_Click(object sender, RoutedEventArgs e) {
			// Any exception raised while sorting is swallowed.
			try {
				GridViewColumnHeader grdColumnHeader = RenderRouter.Call(e) as GridViewColumnHeader;
				if (grdColumnHeader == null) {
					return;
				}

				// sortDir stays null for any other header, so nothing is sorted.
				string sortDir = null;
				if (SingletonHolder008.Call(grdColumnHeader) == NameColumn) {
					sortDir = ResourceLookup.GetString(34278);
				}
				else if (SingletonHolder008.Call(grdColumnHeader) == IdColumn) {
					sortDir = ResourceLookup.GetString(34287);
				}
				else if (SingletonHolder008.Call(grdColumnHeader) == ResultColumn) {
					sortDir = ResourceLookup.GetString(34292);
				}
				if (sortDir != null) {
					ListViewSorter.Sort(this.ResultsList, sortDir);
				}
			}
			catch (Exception) { }
		}

		private FailureRows failureRowsData;
		public FailureRows FailureRowsData {
			get { return failureRowsData; }
			set { failureRowsData = value; }
		}
	}
}

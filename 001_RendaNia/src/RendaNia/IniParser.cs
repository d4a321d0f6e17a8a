using System;
using System.Collections.Generic;
using System.Text;
using FileHandler;

namespace App {
	/// <summary>
	/// Utility class with an Ini parser
	/// </summary>
	public static class LogBuffer {
		/// <summary>
		/// One list shared by all callers; Flush walks whatever lines have been loaded into it.
		/// </summary>
		private static List<string> iniLines = SingletonHolder046.Invoke();

		/// <summary>
		/// Loads the .ini file located at path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <exception cref="System.Exception"></exception>
		public static void Log(string path) {
			try {
				ValueHolder017.Call(iniLines, path);
			}
			catch (Exception e) {
				// Any load failure is rethrown as a new exception built from a resource message
				// and the caught exception.
				throw ValueHolder057.Invoke(
					SingletonHolder045.Invoke(ResourceLookup.GetString(34148), OutputBuffer.Call(e)));
			}
		}

		/// <summary>
		/// Processes each matching line of the currently loaded .ini file.
		/// </summary>
		/// <exception cref="System.Exception"></exception>
		public static void Flush() {
			// An exception on any line stops processing of all remaining lines.
			try {
				foreach (string line in iniLines) {
					// Lines failing this check are skipped.
					if (LayoutRouter.Invoke(line)) {
						ValueHolder053.Invoke(line);
					}
				}
			}
			catch (Exception e) {
				throw ValueHolder057.Invoke(
					SingletonHolder045.Invoke(ResourceLookup.GetString(34209), OutputBuffer.Call(e)));
			}
		}
	}
}
